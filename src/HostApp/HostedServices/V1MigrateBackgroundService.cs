/*
 * Imports data from an older V1 installation at startup when the database has at most one
 * RoomStruct row and a process named sqlservr is running. The V1 web root is found through IIS by
 * the configured site name and passed to V1MigrateService. Any failure in the migration is logged
 * and the host goes on.
 */
using Core;
using Domain;
using Application.V1Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Web.Administration;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    /// <summary>
    /// V1数据迁移服务
    /// </summary>
    public class V1MigrateBackgroundService : HostedBackgroundService
    {
        private readonly V1Options v1Options;
        private readonly ILogger<V1MigrateBackgroundService> logger;

        /// <summary>
        /// V1迁移服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="v1Options"></param>
        /// <param name="logger"></param>
        public V1MigrateBackgroundService(
            IServiceProvider services,
            IOptionsMonitor<V1Options> v1Options,
            ILogger<V1MigrateBackgroundService> logger)
            : base(services)
        {
            // Options are read once here, so later configuration changes are not seen.
            this.v1Options = v1Options.CurrentValue;
            this.logger = logger;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="stoppingToken"></param>
        /// <returns></returns>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            using var scope = this.CreateScopeServiceProvider();

            var sqlDbContext = scope.GetService<SqlDbContext>();
            // A count of 0 or 1 counts as having no room data; nothing records a finished
            // migration, so the check repeats on every start until more rooms exist.
            var roomStructCount = await sqlDbContext.RoomStruct.CountAsync();

            // 数据库中没有房间数据
            if (roomStructCount <= 1 && Process.GetProcessesByName("sqlservr").Length > 0)
            {
                try
                {
                    this.logger.LogInformation("正在迁移v1版本的数据..");
                    var v1MigrateService = scope.GetService<V1MigrateService>();
                    // Can be null when IIS or the site is absent; MigrationAsync is still called
                    // with that null.
                    var v1WebRoot = this.GetV1WebRoot();
                    var count = await v1MigrateService.MigrationAsync(v1WebRoot);
                    this.logger.LogInformation($"迁移v1版本数据完成，迁移了{count}条数据");
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "迁移v1版本数据失败");
                }
            }
        }

        /// <summary>
        /// 获取V1的IIS根目录
        /// </summary>
        /// <returns></returns>
        private string? GetV1WebRoot()
        {
            try
            {
                using var serverManager = new ServerManager();
                // Site names are compared ignoring case, and the first match is used.
                var sites = serverManager.Sites.Where(item => item.Name.EqualsIgnoreCase(this.v1Options.WebSiteName));
                var site = sites.FirstOrDefault();
                if (site == null)
                {
                    return null;
                }

                // Takes the first physical path, across all applications and virtual directories,
                // that exists and is fully qualified; e.g. %SystemDrive%\inetpub\wwwroot is not
                // fully qualified and is skipped.
                return site.Applications
                    .SelectMany(i => i.VirtualDirectories.Select(j => j.PhysicalPath))
                    .Where(item => item != null && Directory.Exists(item) && Path.IsPathFullyQualified(item))
                    .FirstOrDefault();
            }
            catch (Exception) // dll不存在，iis没有安装
            {
                // Any failure, such as the IIS administration library being unavailable, gives
                // null instead of stopping the startup check.
                return null;
            }
        }
    }
}
