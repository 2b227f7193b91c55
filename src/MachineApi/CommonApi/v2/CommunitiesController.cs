/*
 * Serves GET /api/communities, a route built from the controller name. It returns the remote
 * community settings read through SysConfigService.
 */
using Application.SysConfigs;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace MachineApi.Controllers.CommonApi.v2
{
    [Route("/api/[controller]")]

    public class CommunitiesController : ApiController
    {
        /// <summary>
        /// 小区管理
        /// </summary>
        /// <param name="configService"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<RemoteCommunityDto>> GetAsync([FromServices] SysConfigService configService)
        {
            var config = await configService.GetRemoteCommunityAsync();
            return config;
        }

    }
}
