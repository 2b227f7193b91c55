/*
 * Runs sign-in and migration checks against a host shared by the "host" collection fixture. One
 * test confirms that a protected admin route rejects anonymous calls, that a wrong password gets
 * the localized error and that an admin can read the room tree. The other starts a second host on
 * the same folder to confirm that seeding is not repeated, that the startup log lists the
 * environment and backups, and that shutdown is prompt.
 */
using System.Net;
using Xunit;

namespace HostApp.Tests
{
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture host;

        public StartTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task AdminSignsInAndReadsAProtectedRoute()
        {
            using var anonymous = this.host.CreateClient();
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("adminapi/sysconfigs")).StatusCode);

            // The failure text is compared with the resource string, so it follows whatever
            // language the resources hold.
            Assert.Equal(Resx.user_or_pwd_error, await anonymous.FailAsync(HttpMethod.Post, "adminapi/systems", new { account = "admin", password = "bad" }));

            using var admin = await this.host.CreateAdminClientAsync();
            // The seeded room tree starts with a root whose id is RS0.
            Assert.Equal("RS0", (await admin.GetOkAsync("adminapi/roomstructs/Trees"))[0].Str("id"));
        }

        [Fact]
        public async Task MigrationSeedsOnceAndASecondStartFindsNothingToMigrate()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await admin.GetOkAsync("adminapi/sysconfigs");

            // The second host reuses the first host's folder and database, so finding a single
            // tree root shows the seed was not applied twice.
            using var second = HostFixture.StartIn(this.host.Folder);
            using var again = await second.CreateAdminClientAsync();
            Assert.Single((await again.GetOkAsync("adminapi/roomstructs/Trees")).EnumerateArray());
            // The Chinese text is the host's log line saying there is no migration to run.
            Assert.Contains("没有迁移的任务", second.Output);

            // B2 logs the environment, B9 backs the database up before migrating
            Assert.Contains($"CurrentDirectory: {this.host.Folder}", second.Output);
            // Passes if at least one file in db/backups is named in the second host's log.
            Assert.Contains(Directory.GetFiles(Path.Combine(this.host.Folder, "db", "backups")), file => second.Output.Contains("backup db/backups/" + Path.GetFileName(file)));

            // a stopped host ends its background services and exits well before the 30-s shutdown timeout
            Assert.True(second.Terminate(TimeSpan.FromSeconds(10)));
        }
    }
}
