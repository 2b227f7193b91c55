/*
 * Admin API endpoints that return paged lists of five log kinds. Each action takes its service
 * from the request's services, builds a filter with GetQueryPredicate for the entity type, and
 * passes it with the order, page index and page size to the service's GetPageAsync. It then
 * returns the page, which converts implicitly to ApiResult. Order defaults to newest CreateTime
 * first, except for debug logs, which sort by Id descending.
 */
using System;
using System.Threading.Tasks;

using Core;

using Domain.Logs;
using Application.Logs;

using Microsoft.AspNetCore.Mvc;
using Application.IndoorAlarmLogs;

namespace HostApp.Controllers.AdminApi.v1
{
    public class LogsController : AdminApiController
    {
        /// <summary>
        /// 告警日志
        /// </summary>
        [HttpGet("alarms")]
        public async Task<ApiResult<Page<AlarmLog>>> GetAlarmLogPageAsync([FromServices] AlarmLogService alarmLogService, 
            int pageIndex, 
            int pageSize, 
            string orderBy = "CreateTime desc")
        {
            // The filter comes from the inherited GetQueryPredicate, and every action here passes
            // the same true argument.
            var predicate = GetQueryPredicate<AlarmLog>(true);

            // orderBy is passed on as received, so callers can override the default sort, for
            // example with orderBy=CreateTime asc.
            Page<AlarmLog> page = await alarmLogService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);

            return page;
        
        }


        /// <summary>
        /// 开锁日志
        /// </summary>

        [HttpGet("unlocks")]
        public async Task<ApiResult<Page<UnlockLog>>> GetUnlockLogPageAsync([FromServices] UnlockLogService unlockLogService,
            int pageIndex,
            int pageSize,
            string orderBy = "CreateTime desc")
        {
            var predicate = GetQueryPredicate<UnlockLog>(true);

            Page<UnlockLog> page = await unlockLogService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 对讲日志
        /// </summary>

        [HttpGet("intercoms")]
        public async Task<ApiResult<Page<IntercomLog>>> GetIntercomLogPageAsync([FromServices] IntercomLogService intercomLogService,
            int pageIndex,
            int pageSize,
            string orderBy = "CreateTime desc")
        {
            var predicate = GetQueryPredicate<IntercomLog>(true);

            // Same flow as the alarm action, differing only in the entity and service types.
            Page<IntercomLog> page = await intercomLogService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 进出户报警日志
        /// </summary>

        [HttpGet("indooralarms")]
        public async Task<ApiResult<Page<IndoorAlarmLog>>> GetIndoorAlarmLogPageAsync([FromServices] IndoorAlarmLogService indoorAlarmLogService,
            int pageIndex,
            int pageSize,
            string orderBy = "CreateTime desc")
        {
            var predicate = GetQueryPredicate<IndoorAlarmLog>(true);

            Page<IndoorAlarmLog> page = await indoorAlarmLogService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }



        /// <summary>
        /// 诊断日志文件
        /// </summary>

        [HttpGet("debugs")]
        public async Task<ApiResult<Page<DebugLog>>> GetDebugLogPageAsync([FromServices] DebugLogService debugLogService,
            int pageIndex,
            int pageSize,
            string orderBy = "Id desc")
        {
            var predicate = GetQueryPredicate<DebugLog>(true);

            // Page index and size reach the service unchanged, so any range rules for them belong
            // to the service.
            Page<DebugLog> page = await debugLogService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }
    }
}
