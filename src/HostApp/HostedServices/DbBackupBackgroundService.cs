using Application.DbBackups;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    class DbBackupBackgroundService : HostedBackgroundService
    {
        private readonly ILogger<DbBackupBackgroundService> logger;

        public DbBackupBackgroundService(
            IServiceProvider services,
            ILogger<DbBackupBackgroundService> logger)
            : base(services)
        {
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                try
                {
                    var next = DateTime.Today.AddDays(1).AddHours(1);
                    this.logger.LogInformation($"下次自动备份db时间: {next}");
                    await Task.Delay(next.Subtract(DateTime.Now), stoppingToken);

                    using var serviceProvider = this.CreateScopeServiceProvider();
                    var backupService = serviceProvider.GetService<DbBackupService>();
                    backupService.AutoBackup(7);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, $"自动备份db异常");
                }
            }
        }
    }
}
