/*
 * Serves multi-channel alarm output devices to indoor units. One endpoint finds a device by its
 * number and fills in the local network setting from system configuration. The other lists the
 * alarm channels that belong to a device id.
 */
using Application.SysConfigs;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v2
{
    /// <summary>
    /// 多路输出设备
    /// </summary>
    public class MultiChannelAlarmsController : ApiController
    {
        /// <summary>
        /// 通过编号查找
        /// </summary>
        /// <returns></returns>

        [HttpGet("/api/indoor/multichannelalarms/{num}")]
        public async Task<ApiResult<MultiChannelAlarm>> GetAsync([FromServices] SqlDbContext db,
            [FromServices] SysConfigService configService,
            string num)
        {
            // Takes the first device with this number, or null if none exists.
            var model = await db.MultiChannelAlarm.Where(item => item.Num == num).FirstOrDefaultAsync();
            if (model != null)
            {
                // LocalNetwork is only set on the returned object; nothing calls SaveChanges, so
                // it is not stored.
                model.LocalNetwork = await configService.GetLocalNetworkAsync();
            }
            // A missing device yields a null model, which is returned as-is.
            return model;
        }

        /// <summary>
        /// 获取通道
        /// </summary>
        /// <returns></returns>

        [HttpGet("/api/indoor/multichannelalarms/{id}/channles")]
        public async Task<ApiResult<AlarmChannel[]>> GetChannelsAsync([FromServices] SqlDbContext db, string id)
        {
            // An unknown id gives an empty array.
            return await db.AlarmChannel.Where(item => item.MultiChannelAlarmId == id).ToArrayAsync();
        }
    }
}
