/*
 * Receives log records from entrance machines. The alarm, unlock and intercom endpoints each store
 * the input through their own service, turn the stored log into a channel event named after its
 * runtime type, publish it through the MQTT event publisher and return the log's ID. The debug-log
 * endpoint passes an uploaded file stream to DebugLogService. Every endpoint requires a signed-in
 * entrance machine, which the base controller enforces.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Application.ApiEvents;
using Application.Logs;
using Domain;
using Domain.Enums;
using Domain.Logs;
using Domain.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.EntranceApi.v1
{
    
    public class LogsController : EntranceApiController
    {
        private readonly MqttApiEventPublisher publisher;

        public LogsController(MqttApiEventPublisher publisher)
        {
            this.publisher = publisher;
        }

        /// <summary>
        /// 报警日志
        /// </summary>
        /// <param name="input"></param>
        /// <param name="alarmLogService"></param>
        /// <returns></returns>
        [HttpPost("/api/entrance/logs/alarm")]
        public async Task<ApiResult<string>> AlarmAsync(AlarmLogInput input, [FromServices] AlarmLogService alarmLogService)
        {
            // AlarmAsync has no [FromBody], but the ApiController attribute still binds a complex
            // parameter like this one from the request body.
            var log = await alarmLogService.AddAsync(input);
            // The event is built only after the log has been stored, so subscribers get the saved
            // record with its ID. If AddAsync throws, nothing is published and the exception
            // filter returns an error result.
            var apiEvent = this.CreateChannelApiEvent(log);
            await publisher.PulishAsync(apiEvent);
            // The string ID converts implicitly to ApiResult<string> with Code NoError.
            return log.Id;
        }


        /// <summary>
        /// 开锁日志
        /// </summary>
        /// <param name="input"></param>
        /// <param name="unlockLogService"></param>
        /// <returns></returns>
        [HttpPost("/api/entrance/logs/unlock")]
        public async Task<ApiResult<string>> UnlockAsync([FromBody] UnlockLogInput input, [FromServices] UnlockLogService unlockLogService)
        {
            var log = await unlockLogService.AddAsync(input);
            var apiEvent = this.CreateChannelApiEvent(log);
            await publisher.PulishAsync(apiEvent);
            // Same order as the alarm endpoint: store, publish, then return the ID.
            return log.Id;
        }

        /// <summary>
        /// 对讲日志
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("/api/entrance/logs/intercom")]
        public async Task<ApiResult<string>> IntercomAsync([FromBody] IntercomLogInput input, [FromServices] IntercomLogService intercomLogService)
        {
            var log = await intercomLogService.AddAsync(input);
            var apiEvent = this.CreateChannelApiEvent(log);
            await publisher.PulishAsync(apiEvent);
            return log.Id;
        }

        /// <summary>
        /// 上传门口机日志文件
        /// </summary>
        /// <param name="logDate"></param>
        /// <param name="logFile">日志文件</param>
        /// <param name="debugLogService"></param>
        /// <returns></returns>
        [HttpPost("/api/entrance/logs/debuglogs")]
        [Consumes("multipart/form-data")]
        [RequestSizeLimit(1024 * 1024 * 128)]
        [FormToJsonIgnore]
        public async Task<ApiResult<bool>> DebugAsync([FromForm]System.DateTime logDate, [Required] IFormFile logFile, [FromServices] DebugLogService debugLogService)
        {
            // The stream stays open until the method returns, which is after AddAsync has read it.
            // The client's file name and the posted log date are passed along with it.
            using var stream = logFile.OpenReadStream();
            await debugLogService.AddAsync(stream, logDate, logFile.FileName);
            return true;
        }
    }
}
