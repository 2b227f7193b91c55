using Application.WwwFiles;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.Midlewares
{
    /// <summary>
    /// 下载升级包的中间件
    /// 主要是对下载的并发数进行限制
    /// 满足条件的直接断开连接
    /// </summary>
    public class UpgradeLimitMiddleware : Core.Web.Middleware
    {
        private int count = 0;
        private readonly Microsoft.Extensions.Options.IOptionsMonitor<UpgradeLimitOptions> options;

        public UpgradeLimitMiddleware(
           RequestDelegate next,
           Microsoft.Extensions.Options.IOptionsMonitor<UpgradeLimitOptions> options)
           : base(next)
        {
            this.options = options;
        }

        public override Task InvokeAsync(HttpContext httpContext)
        {
            var upgradePathPrefix = $"/{WwwFileService.UpgradePackageDirectory}";
            if (httpContext.Request.Path.StartsWithSegments(upgradePathPrefix, StringComparison.OrdinalIgnoreCase) == false)
            {
                return base.Next(httpContext);
            }
            return this.DownloadAsync(httpContext);
        }

        private async Task DownloadAsync(HttpContext httpContext)
        {
            try
            {
                if (Interlocked.Increment(ref this.count) > this.options.CurrentValue.MaxConnections)
                {
                    httpContext.Abort();
                    return;
                }

                await base.Next(httpContext);
            }
            finally
            {
                Interlocked.Decrement(ref this.count);
            }
        }
    }

    public class UpgradeLimitOptions : Core.IConfigureOptions
    {
        /// <summary>
        /// 最大连接数
        /// </summary>
        public int MaxConnections { get; set; } = 5;
    }
}
