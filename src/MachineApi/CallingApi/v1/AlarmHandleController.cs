/*
 * Exposes one POST endpoint on the calling API through which a caller reports how an indoor-unit
 * alarm was handled. The controller does no work itself; it passes the bound input straight to
 * IndoorAlarmLogService and returns that service's result.
 */
using Application.IndoorAlarmLogs;
using Domain.Enums;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MachineApi.Controllers.CallingApi.v1
{
    public class AlarmHandleController : CallingApiController
    {
        /// <summary>
        /// 处理报警
        /// </summary>
        /// <param name="handler">处理信息</param>
        /// <param name="service">室内机报警日志服务</param>
        /// <returns>日志Id</returns>
        [HttpPost("/api/calling/entrancemachine/handlealarm")]
        public async Task<ApiResult<bool>> HandleAlarmAsync(IndoorAlarmHandleInput handler, [FromServices] IndoorAlarmLogService service)
        {
            return await service.HandleAlarmAsync(handler);
        }
    }
}
