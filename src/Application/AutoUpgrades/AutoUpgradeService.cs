/*
 * Checks a remote address for a newer installer and, when every gate passes, downloads and
 * launches it. UpgradeAsync runs a fixed chain of checks: the options switch, the database config
 * switch, the remote result code, a version comparison against this assembly, and a minimum
 * package age. A failed check returns false. The method returns true only after the installer
 * process has been started.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Application.AutoUpgrades
{
    /// <summary>
    /// 自动升级服务
    /// </summary>
    public class AutoUpgradeService : ScopedApplicationService
    {
        private readonly SqlDbContext db;
        private readonly ILogger<AutoUpgradeService> logger;
        private readonly IOptionsMonitor<AutoUpgraderOptions> options;

        /// <summary>
        /// 自动升级服务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="logger"></param>
        /// <param name="options"></param>
        public AutoUpgradeService(SqlDbContext db, ILogger<AutoUpgradeService> logger, IOptionsMonitor<AutoUpgraderOptions> options)
        {
            this.db = db;
            this.logger = logger;
            this.options = options;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> UpgradeAsync(CancellationToken cancellationToken)
        {
            // CurrentValue is read on each call, so changes to the options take effect on the next
            // upgrade attempt.
            var opt = this.options.CurrentValue;
            if (opt.Enable == false)
            {
                return false;
            }

            // The first SysConfig row supplies both the database-level auto-upgrade switch and the
            // protect-days value used further down.
            var config = await this.db.SysConfig.FirstOrDefaultAsync();
            if (config.AutoUpgrade == false)
            {
                this.logger.LogInformation("已配置为禁用自动更新");
                return false;
            }

            this.logger.LogInformation("获取升级包信息");
            using var httpClient = new HttpClient();
            var apiResult = await httpClient.GetFromJsonAsync<ApiResult<InstallPackage>>(opt.Address, cancellationToken);
            // Any code other than Code.None is treated as a remote refusal, and its message is
            // logged as a warning.
            if (apiResult.Code != Code.None)
            {
                this.logger.LogWarning(apiResult.Message);
                return false;
            }

            var thisVersion = GetType().Assembly.GetName().Version;
            // Only strictly newer packages go on. A version name with no parsable number yields
            // 0.0.0, which does not pass against a normal assembly version.
            if (apiResult.Data.GetVersion() <= thisVersion)
            {
                this.logger.LogInformation($"升级包版本{apiResult.Data.GetVersion()}小于等于当前版本");
                return false;
            }

            // 检查下发布时间是否满足rt的配置时间
            var protectDays = config.UpgradePackageProtectDays;
            // The package must be at least protectDays old. Example: published 2 days ago with
            // protectDays 3 gives 2 < 3 days, so the upgrade waits. With protectDays 0, any past
            // createTime passes.
            if (DateTime.Now.Subtract(apiResult.Data.createTime.ToLocalTime()) < TimeSpan.FromDays(protectDays))
            {
                this.logger.LogInformation($"升级包版本发布时间{ apiResult.Data.createTime}小于{protectDays}天之前");
                return false;
            }


            this.logger.LogInformation($"正在下载升级包");
            var response = await httpClient.GetAsync(apiResult.Data.fileUrl);
            // The relative file name is resolved against the process's current working directory,
            // and the same name is used to start it below.
            await response.SaveAsAsync("upgradepackage.exe", cancellationToken);
          
            // Starts the installer with /silent and does not wait for it to exit, so true means
            // only that the installer was launched.
            Process.Start("upgradepackage.exe", "/silent");
            this.logger.LogInformation($"正在安装升级包");
            return true;
        }
    }
}
