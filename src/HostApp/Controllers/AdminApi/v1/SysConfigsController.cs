/*
 * Admin endpoints for system configuration and for the link to a third-party cloud community.
 * Reading the config returns the stored record with its auto-upgrade flag replaced by the current
 * AutoUpgraderOptions value. The third-party actions get ThirdCloudService per request to look up,
 * enable or disable a community id; enable and disable report true once they finish.
 */
using Application.AutoUpgrades;
using Application.SysConfigs;
using Core;
using Core.Web;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 系统配置类
    /// </summary>
    public class SysConfigsController : AdminApiController
    {
        private readonly SysConfigService service;

        /// <summary>
        /// 系统配置类
        /// </summary>
        public SysConfigsController(SysConfigService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取所有系统配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<SysConfig>> GetAsync([FromServices] IOptionsMonitor<AutoUpgraderOptions> options)
        {
            var result = await service.GetAsync();
            // The stored flag is replaced with the live option value; IOptionsMonitor.CurrentValue
            // reflects configuration reloads, so the answer follows the running setting rather
            // than what the database holds.
            result.UseAutoUpgrade = options.CurrentValue.Enable;
            return result;
        }

        /// <summary>
        /// 更新系统配置
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPut]
        public async Task<ApiResult<bool>> UpdateAsync(SysConfigEdit input)
        {
            // Passes the edit to the service and returns its boolean unchanged.
            var result = await service.UpdateAsync(input);
            return result;
        }

        /// <summary>
        /// 获取指定ID的第三方云社区簿
        /// </summary>
        /// <param name="id"></param>
        /// <param name="thirdCloudService"></param>
        /// <returns></returns>
        [HttpGet("ThirdCloudCommunities/{id}")]
        public async Task<ApiResult<Application.ThirdClouds.ThirdCloudCommunity>> GetThirdCloudCommunityAsync(string id, [FromServices] Application.ThirdClouds.ThirdCloudService thirdCloudService)
        {
            var result = await thirdCloudService.GetCommunityAsync(id);
            return result;
        }

        /// <summary>
        /// 启用-添加第三方云社区簿
        /// </summary>
        /// <param name="id"></param>
        /// <param name="thirdCloudService"></param>
        /// <returns></returns>
        [HttpPut("ThirdCloudCommunities/{id}")]
        public async Task<ApiResult<bool>> EnableThirdCloudCommunityAsync(string id, [FromServices] Application.ThirdClouds.ThirdCloudService thirdCloudService)
        {
            // Reports true whenever the enable call completes without throwing.
            await thirdCloudService.EnableCommunityIdAsync(id);
            return true;
        }

        /// <summary>
        /// 禁用-移除第三方云社区簿
        /// </summary>
        /// <param name="thirdCloudService"></param>
        /// <returns></returns>
        [HttpDelete("ThirdCloudCommunities")]
        public async Task<ApiResult<bool>> DisableThirdCloudCommunityAsync([FromServices] Application.ThirdClouds.ThirdCloudService thirdCloudService)
        {
            // Takes no id, so this clears whichever community is currently enabled.
            await thirdCloudService.DisableCommunityIdAsync();
            return true;
        }
    }
}
