using Application.AutoUpgrades;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    public class AutoUpgradeBackgroundService : HostedBackgroundService
    {
        private readonly IOptionsMonitor<AutoUpgraderOptions> options;
        private readonly ILogger<AutoUpgradeBackgroundService> logger;

        public AutoUpgradeBackgroundService(
            IServiceProvider services,
            IOptionsMonitor<AutoUpgraderOptions> options,
            ILogger<AutoUpgradeBackgroundService> logger)
            : base(services)
        {
            this.options = options;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Delay(TimeSpan.FromMinutes(10), stoppingToken);
            while (stoppingToken.IsCancellationRequested == false)
            {
                try
                {
                    using var scope = base.CreateScopeServiceProvider();
                    var upgradeService = scope.GetService<AutoUpgradeService>();
                    await upgradeService.UpgradeAsync(stoppingToken);
                }
                catch (Exception ex)
                {
                    this.logger.LogWarning(ex, "无法自动升级");
                }
                finally
                {
                    await Task.Delay(this.options.CurrentValue.Interval, stoppingToken);
                }
            }
        }
    }
}
