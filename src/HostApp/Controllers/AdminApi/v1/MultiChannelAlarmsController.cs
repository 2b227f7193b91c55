/*
 * Admin endpoints for combined alarm devices: room range lookup, batch creation, update, paging,
 * deletion and remote reboot. Apart from reboot, each action hands straight to
 * MultiChannelAlarmService and reports true once the call finishes. Reboot first loads the device
 * and checks that it is online, then pushes a reboot message over the local MQTT service addressed
 * by the device id.
 */
using Application.LocalMqtts;
using Application.MultiChannelAlarms;
using Core;
using Core.Web;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 组合报警器管理接口
    /// </summary>
    public class MultiChannelAlarmsController : AdminApiController
    {
        /// <summary>
        /// The only injected dependency; the MQTT service used by the reboot action is injected per
        /// call instead.
        /// </summary>
        private readonly MultiChannelAlarmService multiChannelAlarmService;

        /// <summary>
        /// 实例化 <see cref="MultiChannelAlarmsController"/>
        /// </summary>
        /// <param name="multiChannelAlarmService"></param>
        public MultiChannelAlarmsController(MultiChannelAlarmService multiChannelAlarmService)
        {
            this.multiChannelAlarmService = multiChannelAlarmService;
        }

        /// <summary>
        /// 获取指定房间指定范围
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <returns></returns>
        [HttpGet("RoomRange/{roomStructId}")]
        public async Task<ApiResult<RoomRange>> GetRoomRange(string roomStructId)
        {
            // Hands back the service's range for the given room structure node unchanged.
            var result = await multiChannelAlarmService.GetRoomRange(roomStructId);
            return result;
        }

        /// <summary>
        /// 批量添加组合报警器
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<bool>> BatchCreateAsync(BatchCreateInput input)
        {
            // The service's outcome is not inspected; success is true whenever no exception is
            // thrown.
            await multiChannelAlarmService.BatchCreateAsync(input);
            return true;
        }


        /// <summary>
        /// 修改组合报警器信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id, MultiChannelAlarmInput input)
        {
            // Reports true once the update call completes without throwing.
            await multiChannelAlarmService.UpdateAsync(id, input);
            return true;
        }

        /// <summary>
        /// 获取组合报警器分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<MultiChannelAlarm>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<MultiChannelAlarm, bool>> predicate = GetQueryPredicate<MultiChannelAlarm>();
            // Applies the inherited query predicate together with the order and paging arguments.
            var page = await multiChannelAlarmService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 删除组合报警器
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            await multiChannelAlarmService.DeleteAsync(id);
            return true;
        }

        /// <summary>
        /// 重启
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mqttService"></param>
        /// <returns></returns>
        [HttpPost("{id}/reboots")]
        public async Task<ApiResult<bool>> RestartAsync([FromServices] LocalMqttService mqttService, string id)
        {
            // The device is loaded first so an offline or missing device can be rejected before
            // anything is published.
            var machine = await multiChannelAlarmService.FindAsync(id);
            // A missing id and a known device that is offline both yield the same DeviceOffline
            // result, so callers cannot tell them apart.
            if (machine == null || !machine.IsOnline)
            {
                return new ApiResult<bool>() { Code = Code.DeviceOffline, Data = false, Message = Resx.deviceOffline };

            }
            var message = new LocalMqttMessage
            {
                Type = LocalMessageType.Reboot
            };
            // The message is addressed by the device id; true only means it was handed to the MQTT
            // service, not that the device restarted.
            await mqttService.PushAsync(message, id);
            return true;
        }
    }
}
