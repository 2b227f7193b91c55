/*
 * Checks the log cleaning step on the shared host's database file. It builds a separate service
 * provider over that file, inserts one old and one recent alarm log, and invokes the background
 * service's private cleaning method by reflection. It then reads back which rows remain. The host
 * process keeps running, so both use the same file.
 */
using System.Reflection;
using Application.Logs;
using Core;
using Domain;
using Domain.Logs;
using HostApp.HostedServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// B10: the daily cleaning removes the logs older than the retain days
    /// </summary>
    [Collection("host")]
    public class LogsCleanTests
    {
        private readonly HostFixture host;

        public LogsCleanTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task B10_CleaningRemovesLogsPastTheRetainDays()
        {
            // the hosted service cleans at 02:00, so its cleaning step runs here, on the host's database
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["SqlDbContext:ConnectionString"] = $"Data Source={Path.Combine(this.host.Folder, "db", "5k.db")}"
            }).Build();
            // The application's own registrations, pointed at the host's database file through the
            // in-memory configuration.
            var services = new ServiceCollection().AddLogging().AddSqlDbContext(configuration);
            services.AddDependencies(configuration, typeof(LogImageService).Assembly);
            using var provider = services.BuildServiceProvider();

            using (var scope = provider.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
                // Ids start with b10 so the check below ignores rows of other tests; CreateTime
                // sets their age at 40 days and 1 day back.
                db.AlarmLog!.AddRange(
                    new AlarmLog { Id = "b10-old", MachineId = "m", CreateTime = DateTime.Now.AddDays(-40), AlarmTime = DateTime.Now },
                    new AlarmLog { Id = "b10-new", MachineId = "m", CreateTime = DateTime.Now.AddDays(-1), AlarmTime = DateTime.Now });
                await db.SaveChangesAsync();
            }

            // ActivatorUtilities fills the constructor from the provider without the service being
            // registered.
            var cleaner = ActivatorUtilities.CreateInstance<LogsCleanBackgroundService>(provider);
            // The cleaning method is private, so it is found by name and its returned task
            // awaited; GetMethod returns null if the name no longer exists, and the test throws.
            await (Task)typeof(LogsCleanBackgroundService).GetMethod("AutoCleanAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(cleaner, null)!;

            using (var scope = provider.CreateScope())
            {
                var ids = await scope.ServiceProvider.GetRequiredService<SqlDbContext>().AlarmLog!.Where(item => item.Id.StartsWith("b10")).Select(item => item.Id).ToArrayAsync();
                // Only the one-day-old row remains, so the retain period lies between 1 and 40
                // days.
                Assert.Equal(new[] { "b10-new" }, ids);
            }
        }
    }
}
