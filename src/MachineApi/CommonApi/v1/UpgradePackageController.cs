/*
 * Returns the newest upgrade package for a named component. It looks the package up through
 * IMemoryCache, keyed on the package name, with UpgradePackageService as the loader.
 */
using Application.UpgradePackages;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace MachineApi.Controllers.CommonApi.v1
{
    public class UpgradePackageController : ApiController
    {
        /// <summary>
        /// 获取某个组件的最新包版本
        /// </summary>
        /// <param name="packageName">包名称</param>
        /// <param name="cache"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        [HttpGet("/api/upgradepackage/last")]
        public async Task<ApiResult<Domain.Models.UpgradePackage>> GetAsync([Required] string packageName, [FromServices] IMemoryCache cache, [FromServices] UpgradePackageService service)
        {
            var package = await cache.GetOrCreateAsync(packageName, entry =>
            {
                // The entry key is the packageName given to GetOrCreateAsync, so the cast back to
                // string always holds.
                var key = (string)entry.Key;
                // The entry expires one millisecond after it is created, so it is almost never
                // reused and nearly every request reaches the service.
                entry.SetAbsoluteExpiration(TimeSpan.FromMilliseconds(1));
                return service.GetLastestAsync(key);
            });
            return package;
        }
    }
}
