/*
 * Attaches an uploaded image to an existing alarm, unlock or intercom log and announces the
 * change. The body is first saved as a file, and the resulting path goes to the log service that
 * matches logType. If that service returns the updated log, an event built from it is published
 * through the MQTT publisher.
 */
using Application.ApiEvents;
using Application.Logs;
using Domain.Enums;
using Domain.Logs;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v1
{
    public class LogImageController : EntranceApiFileController
    {
        private readonly LogImageService logImageService;
        private readonly AlarmLogService alarmLogService;
        private readonly UnlockLogService unlockLogService;
        private readonly IntercomLogService intercomLogService;
        public LogImageController(
            LogImageService logImageService,
            AlarmLogService alarmLogService,
            UnlockLogService unlockLogService,
            IntercomLogService intercomLogService)
        {
            this.logImageService = logImageService;
            this.alarmLogService = alarmLogService;
            this.unlockLogService = unlockLogService;
            this.intercomLogService = intercomLogService;
        }

        /// <summary>
        /// 保存日志图片
        /// </summary>
        /// <param name="id">日志Id</param>
        /// <param name="logType">日志类型</param>
        /// <param name="publisher"></param>
        /// <returns></returns>
        /// <response code="0">成功</response>
        [HttpPost("/api/entrance/logs/updateimage")]
        [FormToJsonIgnore]
        public async Task<ApiResult<bool>> UpdateImageAsync([Required] string id, LogType logType, [FromServices] MqttApiEventPublisher publisher)
        {
            // Stays null unless one of the three cases below returns a log; IImageable is the
            // shared type that all three services return.
            IImageable? log = null;

            var requestBody = this.Request.Body;
            // The image is saved before logType is examined, so it is written even when logType
            // matches no case.
            var path = await this.logImageService.SaveAsFileAsync(requestBody);

            // The switch has no default, so any other LogType leaves log null, publishes nothing,
            // and still returns true.
            switch (logType)
            {
                case LogType.AlarmLog:
                    log = await this.alarmLogService.UpdateImageAsync(id, path);
                    break;
                case LogType.UnlockLog:
                    log = await this.unlockLogService.UpdateImageAsync(id, path);
                    break;
                case LogType.IntercomLog:
                    log = await this.intercomLogService.UpdateImageAsync(id, path);
                    break;
            }

            // A null log skips publishing, whether it comes from an unmatched type or from a
            // service.
            if (log != null)
            {
                var apiEvent = this.CreateChannelApiEvent(log);
                await publisher.PulishAsync(apiEvent);
            }

            return true;
        }
    }
}
