/*
 * Once a day, deletes log rows older than the configured retention period, then removes old log
 * images. The rows are deleted from every table whose entity type carries CleanLogsAttribute.
 * ExecuteAsync waits until 02:00, runs AutoCleanAsync, and logs and swallows any error so the loop
 * keeps going. Each run makes its own DI scope and SqlDbContext.
 */
using Core;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Application.Logs;

namespace HostApp.HostedServices
{
    /// <summary>
    /// 日志表清除服务
    /// </summary>
    public class LogsCleanBackgroundService : HostedBackgroundService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILogger<LogsCleanBackgroundService> logger;

        /// <summary>
        /// 日志表清除服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="logger"></param>
        public LogsCleanBackgroundService(IServiceProvider services, ILogger<LogsCleanBackgroundService> logger)
            : base(services)
        {
            this.logger = logger;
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
                // Always the next day at 02:00: if the service starts at 01:00 on day D, it waits
                // 25 hours until 02:00 on D+1 and does not run the same night.
                var nextTime = DateTime.Today.AddDays(1d).AddHours(2d);
                this.logger.LogInformation($"下次自动数据清除时间：{nextTime}");
                // Cancellation makes Delay throw, which ends the loop; the delay is always over
                // two hours because nextTime lies past tomorrow's midnight.
                await Task.Delay(nextTime.Subtract(DateTime.Now), stoppingToken);

                try
                {
                    await this.AutoCleanAsync();
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "自动清除日志异常");
                }
            }
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        /// <returns></returns>
        private async Task AutoCleanAsync()
        {
            this.logger.LogInformation("开始启动数据清洁作业");
            using var scope = this.CreateScopeServiceProvider();
            var db = scope.GetService<SqlDbContext>();
            // Table names are read from the EF model, so adding CleanLogsAttribute to an entity
            // includes its table with no change here.
            var tables = db.Model
                .GetEntityTypes()
                .Where(item => item.ClrType.IsDefined(typeof(CleanLogsAttribute)))
                .Select(item => item.GetTableName())
                .ToArray();

            // Takes the first SysConfig row; with no row this is 0, and zero or negative retention
            // skips both the row and image cleanup.
            var retainDays = await db.SysConfig.Select(item => item.LogsRetainDays).FirstOrDefaultAsync();
            if (retainDays <= 0)
            {
                return;
            }

            // Cutoff is midnight-based: with 7 retain days on day D, rows created before 00:00 of
            // D-7 are deleted.
            var maxTime = DateTime.Today.AddDays(-retainDays);
            foreach (var table in tables)
            {
                try
                {
                    // Each table is deleted by itself so a failure in one does not stop the
                    // others; the table name is concatenated, while the cutoff goes in as a
                    // parameter.
                    var deleteCount = await db.Database.ExecuteSqlRawAsync("delete from " + table + " where createtime < {0}", maxTime);
                    this.logger.LogInformation($"已经从表{table}中删除了{deleteCount}条记录");
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "删除日志失败");
                }
            }

            // Image cleanup runs only after all tables are done and gets the same day count.
            var logImageService = scope.GetService<LogImageService>();
            await logImageService.DeleteImagesAsync(retainDays);
        }
    }
}
