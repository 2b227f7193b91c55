/*
 * Answers GET /api/health with the string "ok", which is converted implicitly into an ApiResult.
 */
using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.CommonApi.v1
{
    public class HelathsController : ApiController
    {

        /// <summary>
        /// 获取服务状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/health")]
        public ApiResult<string> Health()
        {
            return "ok";
        }

    }
}
