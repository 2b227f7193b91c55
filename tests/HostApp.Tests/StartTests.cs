using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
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

            var wrong = await anonymous.PostAsJsonAsync("adminapi/systems", new { account = "admin", password = "bad" });
            var error = await wrong.Content.ReadFromJsonAsync<JsonElement>();
            Assert.NotEqual(0, error.GetProperty("code").GetInt32());
            Assert.Equal(Resx.user_or_pwd_error, error.GetProperty("message").GetString());

            using var admin = await this.host.CreateAdminClientAsync();
            var trees = await admin.GetFromJsonAsync<JsonElement>("adminapi/roomstructs/Trees");
            Assert.Equal("RS0", trees.GetProperty("data")[0].GetProperty("id").GetString());
        }

        [Fact]
        public async Task DeviceRouteRejectsAnUnauthenticatedCall()
        {
            using var client = this.host.CreateClient();
            var response = await client.GetAsync("api/entrance/house/getpage?pageIndex=0&pageSize=10");
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            var result = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(2, result.GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task MigrationSeedsOnceAndASecondStartFindsNothingToMigrate()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var config = await admin.GetFromJsonAsync<JsonElement>("adminapi/sysconfigs");
            Assert.Equal(0, config.GetProperty("code").GetInt32());

            using var second = HostFixture.StartIn(this.host.Folder);
            using var again = await second.CreateAdminClientAsync();
            var trees = await again.GetFromJsonAsync<JsonElement>("adminapi/roomstructs/Trees");
            Assert.Single(trees.GetProperty("data").EnumerateArray());
            Assert.Contains("没有迁移的任务", second.Output);

            // B2 logs the environment, B9 backs the database up before migrating
            Assert.Contains($"CurrentDirectory: {this.host.Folder}", second.Output);
            Assert.Contains(Directory.GetFiles(Path.Combine(this.host.Folder, "db", "backups")), file => second.Output.Contains("backup db/backups/" + Path.GetFileName(file)));

            // a stopped host ends its background services and exits well before the 30-s shutdown timeout
            Assert.True(second.Terminate(TimeSpan.FromSeconds(10)));
        }
    }
}
