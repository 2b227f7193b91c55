/*
 * Resets and then resynchronises the online flags of intercom devices. At startup, IsOnline is set
 * to false in every table whose entity type IsInheritFrom ILocalIntercomable. After that, once a
 * day at 06:00, LocalMqttClientStateSyncService syncs client states, and errors are logged so the
 * loop keeps running.
 */
using Application.LocalMqtts;
using Core;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    /// <summary>
    /// 机器在线状态与房间云在线状态的服务
    /// </summary>
    public class MachineStateBackgroundService : HostedBackgroundService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILogger<MachineStateBackgroundService> logger;

        /// <summary>
        /// 机器在线状态与房间云在线状态的服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="logger"></param>
        public MachineStateBackgroundService(IServiceProvider services, ILogger<MachineStateBackgroundService> logger)
            : base(services)
        {
            this.logger = logger;
        }

        /// <summary>
        /// 执行前
        /// </summary>
        /// <param name="stoppingToken"></param>
        /// <returns></returns>
        protected override async Task StartAsync(CancellationToken stoppingToken)
        {
            using var scope = this.CreateScopeServiceProvider();
            var db = scope.GetService<SqlDbContext>();
            // Tables are found in the EF model, so any new entity of that kind is reset without a
            // change here.
            var tables = db.Model.GetEntityTypes().Where(item => item.ClrType.IsInheritFrom<ILocalIntercomable>()).Select(item => item.GetTableName()).ToArray();
            foreach (var table in tables)
            {
                // Runs before ExecuteAsync, so no device keeps an online flag left over from a
                // previous run.
                await db.Database.ExecuteSqlRawAsync(@"UPDATE " + table + " SET IsOnline = {0}", false);
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="stoppingToken"></param>
        /// <returns></returns>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                // Delay until 06:00 tomorrow; at 05:00 this is 25 hours, so the first sync never
                // falls on the start day.
                var timespan = DateTime.Today.AddDays(1d).AddHours(6d).Subtract(DateTime.Now);
                await Task.Delay(timespan, stoppingToken);

                // A new scope each time gives each sync its own scoped services, released at the
                // end of the loop body.
                using var scope = this.CreateScopeServiceProvider();
                var syncService = scope.GetService<LocalMqttClientStateSyncService>();

                try
                {
                    await syncService.SyncClientStatesAsync();
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "同步在线状态异常");
                }
            }
        }
    }
}
