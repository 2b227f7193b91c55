/*
 * Takes an indoor unit's alarm report over POST, hands it to the alarm log service and returns
 * that service's result as the response.
 */
using Application.IndoorAlarmLogs;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v1
{
    /// <summary>
    /// 报警相关接口
    /// </summary>
    public class AlarmController : ApiController
    {
        /// <summary>
        /// 室内机报警
        /// </summary>
        /// <param name="log"></param>
        /// <param name="service"></param>
        /// <returns></returns>

        [HttpPost("/api/indoor/alarm/invoke")]
        public async Task<ApiResult<bool>> AlarmAsync(IndoorAlarmInput log, [FromServices] IndoorAlarmLogService service)
        {
            // No checks happen here; whatever the service returns is passed back unchanged.
            return await service.AddAsync(log);
        }

    }
}
