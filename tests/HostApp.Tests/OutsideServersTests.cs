using System.ComponentModel;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Application.AutoUpgrades;
using Domain;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// Pictures as the face API stand-in reads them (PNG, size from the header).
    /// </summary>
    internal static class Photos
    {
        public const string Face = "iVBORw0KGgoAAAANSUhEUgAAAHgAAAB4CAIAAAC2BqGFAAAAs0lEQVR42u3QQQ0AAAgEoOs/QxjHWLbQDxsJyHRxIApEi0a0aNEWRItGtGjRFkSLRrRo0YgWjWjRohEtGtGiRSNaNKJFi0a0aESLFo1o0YgWLRrRohEtWjSiRSNatGhEi0a0aNGIFo1o0aIRLRrRokUjWjSiRYtGtGhEixaNaNGIFi0a0aIRLVo0okUjWrRoRItGtGjRiBaNaNGiES0a0aJFI1o0okWLRrRoRIsWjWjRiP63TOPjZEMrNvUAAAAASUVORK5CYII=";
        public const string IdCard = "iVBORw0KGgoAAAANSUhEUgAAAIIAAACgCAIAAABPBSOXAAAA80lEQVR42u3RQQ0AAAjEsNOJEiQiCxk8aDIFa6pH58UCDMKAQRgwCAMGYcAgDBiEAYMwYBAGDMKAQRgwCAMGYcAgDBiEAYMwYBAGYcAgDBiEAYMwYBAGDMKAQRgwCAMGYcAgDBiEAYMwYBAGDMKAQRgwCAMGFzAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIRBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEIavLfm8KB+uUL32AAAAAElFTkSuQmCC";
        public const string Small = "iVBORw0KGgoAAAANSUhEUgAAADwAAAA8CAIAAAC1nk4lAAAARElEQVR42u3OAQkAAAwDoEVf9LU4HDSB6UORlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlr4wczcZPMwStqEAAAAASUVORK5CYII=";

    }

    /// <summary>
    /// A3, A7, A8, A12, A15, N3, N4, B6 and B8 through the host and the outside-server stand-ins.
    /// </summary>
    [Collection("outside")]
    public class OutsideServersTests
    {
        private readonly OutsideServersFixture outside;
        private readonly HostFixture host;

        public OutsideServersTests(OutsideServersFixture outside)
        {
            this.outside = outside;
            this.host = outside.Host;
        }

        [Fact]
        public async Task A3_BindsAndUnbindsTheCommunityThatU4Confirms()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            using var tunnel = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.outside.TunnelPort}/t1/") };
            var community = await admin.GetFromJsonAsync<JsonElement>($"adminapi/sysconfigs/ThirdCloudCommunities/{OutsideServersFixture.CommunityId}");
            Assert.Equal(OutsideServersFixture.IotAuthorization, community.GetProperty("data").GetProperty("iotAuthorization").GetString());

            await this.outside.BindAsync(admin);
            var config = (await admin.GetFromJsonAsync<JsonElement>("adminapi/sysconfigs")).GetProperty("data");
            Assert.True(config.GetProperty("useRemoteIntercom").GetBoolean());
            Assert.Equal(OutsideServersFixture.CommunityId, config.GetProperty("remoteCommunityId").GetString());

            this.outside.Bound = false;
            var unbound = await (await admin.DeleteAsync("adminapi/sysconfigs/ThirdCloudCommunities")).Content.ReadFromJsonAsync<JsonElement>();
            Assert.True(unbound.GetProperty("data").GetBoolean());
            config = (await admin.GetFromJsonAsync<JsonElement>("adminapi/sysconfigs")).GetProperty("data");
            Assert.False(config.GetProperty("useRemoteIntercom").GetBoolean());
            Assert.Equal(HttpStatusCode.NotFound, (await this.outside.Api.PostAsync($"cloud/{OutsideServersFixture.CommunityId}/Version", null)).StatusCode);
            Assert.True(await Api.EventuallyAsync(async () => (await tunnel.GetAsync("adminapi/systems/version")).StatusCode == HttpStatusCode.NotFound, 45));

            await this.outside.BindAsync(admin);
            Assert.Equal(0, (await this.outside.CloudAsync("Version")).GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task A7_EnrolsAVisitorFaceOnlyWhenItMatchesTheIdCardPhoto()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var house = await (await admin.PostAsJsonAsync("adminapi/houses", new { name = "A7", houseType = 4, citizenshipImageBase64 = Photos.IdCard })).Content.ReadFromJsonAsync<JsonElement>();
            var houseId = house.GetProperty("data").GetProperty("id").GetString();

            var other = await (await admin.PostAsJsonAsync($"adminapi/houses/{houseId}/faces", new { data = Photos.Face })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(Resx.face_not_match, other.GetProperty("message").GetString());
            var same = await (await admin.PostAsJsonAsync($"adminapi/houses/{houseId}/faces", new { data = Photos.IdCard })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(0, same.GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task A8_ChecksThatThePhotoHoldsOneFaceLargeEnough()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            async Task<JsonElement> CheckAsync(string base64) => await (await admin.PostAsJsonAsync("adminapi/faces", new { base64 })).Content.ReadFromJsonAsync<JsonElement>();

            Assert.True((await CheckAsync(Photos.Face)).GetProperty("data").GetBoolean());
            Assert.Equal(Resx.face_is_too_small, (await CheckAsync(Photos.Small)).GetProperty("message").GetString());
            Assert.Equal(Resx.no_face, (await CheckAsync("bm90IGFuIGltYWdl")).GetProperty("message").GetString());
        }

        [Fact]
        public async Task A12_AnIntercomEntranceMachineGetsAnIotAccount()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            var account = "a12" + Random.Shared.Next(100000, 999999);
            var machine = await (await admin.PostAsJsonAsync("adminapi/entrancemachines", new { name = account, loginAccount = account, loginPassword = "123456", roomStructId = "RS0", useIntercom = true })).Content.ReadFromJsonAsync<JsonElement>();
            var data = machine.GetProperty("data");

            var created = await this.GetIotAccountAsync(data.GetProperty("intercomUserId").GetString()!);
            Assert.False(created.GetProperty("isNewCreate").GetBoolean());
            Assert.Equal(data.GetProperty("intercomLoginToken").GetString(), created.GetProperty("loginToken").GetString());
        }

        [Fact]
        public async Task A15_AnIntercomHouseholdDoorMachineGetsAnIotAccount()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            var building = await (await admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = "RS0", name = Random.Shared.Next(100, 999) + "栋" })).Content.ReadFromJsonAsync<JsonElement>();
            var room = await (await admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = building.GetProperty("data").GetProperty("id").GetString(), name = "101室", isRoom = true })).Content.ReadFromJsonAsync<JsonElement>();
            var roomId = room.GetProperty("data").GetProperty("id").GetString();
            var added = await (await admin.PostAsJsonAsync("adminapi/roomentrancemachines", new { name = "A15", roomStructId = roomId, useIntercom = true })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(1, added.GetProperty("data").GetInt32());

            var page = await admin.GetFromJsonAsync<JsonElement>("adminapi/roomentrancemachines?pageIndex=0&pageSize=1000");
            var machine = page.GetProperty("data").GetProperty("dataArray").EnumerateArray().Single(item => item.GetProperty("roomStructId").GetString() == roomId);
            Assert.False((await this.GetIotAccountAsync(machine.GetProperty("intercomUserId").GetString()!)).GetProperty("isNewCreate").GetBoolean());
        }

        [Fact]
        public async Task N3_AnswersEachCloudCommand()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            var tel = "137" + Random.Shared.Next(10000000, 99999999);
            var house = await (await admin.PostAsJsonAsync("adminapi/houses", new { name = "N3", telephone = tel })).Content.ReadFromJsonAsync<JsonElement>();
            var houseId = house.GetProperty("data").GetProperty("id").GetString();

            var version = await admin.GetFromJsonAsync<JsonElement>("adminapi/systems/version");
            Assert.Equal(version.GetProperty("data").GetString(), (await this.outside.CloudAsync("Version")).GetProperty("data").GetString());
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Contains(today, (await this.outside.CloudAsync("Logs", today + " 00:00:00")).GetProperty("data").GetString());

            Assert.Equal(0, (await this.outside.CloudAsync("UpdateHouse", new { tel, cloudId = "cloud-n3", cloudAccount = "account-n3", otherIntercoms = new[] { "x" } })).GetProperty("code").GetInt32());
            Assert.Equal("cloud-n3", (await admin.GetFromJsonAsync<JsonElement>($"adminapi/houses/{houseId}")).GetProperty("data").GetProperty("cloudId").GetString());
            Assert.Equal(0, (await this.outside.CloudAsync("UpdateFace", new { tel, faceBase64 = Photos.Face })).GetProperty("code").GetInt32());
            Assert.Equal(Photos.Face, (await admin.GetFromJsonAsync<JsonElement>($"adminapi/houses/{houseId}/faces")).GetProperty("data")[0].GetProperty("data").GetString());
            Assert.Equal(JsonValueKind.Array, (await this.outside.CloudAsync("Machine", new { tel })).GetProperty("data").ValueKind);
            Assert.Equal(0, (await this.outside.CloudAsync("DeleteFace", new { tel })).GetProperty("code").GetInt32());
            Assert.Empty((await admin.GetFromJsonAsync<JsonElement>($"adminapi/houses/{houseId}/faces")).GetProperty("data").EnumerateArray());
            Assert.Equal(1, (await this.outside.CloudAsync("99")).GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task N4_ARequestReachesTheHostThroughTheTunnel()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            using var tunnel = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.outside.TunnelPort}/t1/") };

            Assert.True(await Api.EventuallyAsync(async () => (await tunnel.GetAsync("adminapi/systems/version")).IsSuccessStatusCode, 45));
            var signIn = await (await tunnel.PostAsJsonAsync("adminapi/systems", new { account = "admin", password = "123456" })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("admin", signIn.GetProperty("data").GetProperty("account").GetString());
        }

        [Fact]
        public async Task B6_ABoundHostConnectsToTheCloudAndTheTunnelAtStart()
        {
            using var first = HostFixture.StartWith(this.outside.HostArguments("b6"));
            using (var admin = await first.CreateAdminClientAsync())
            {
                Assert.Equal(0, (await (await admin.PutAsync("adminapi/sysconfigs/ThirdCloudCommunities/b6co", null)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetInt32());
            }
            first.Stop();

            using var second = HostFixture.StartIn(first.Folder, this.outside.HostArguments("b6"));
            using var tunnel = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.outside.TunnelPort}/b6/") };
            Assert.True(await Api.EventuallyAsync(async () => (await this.outside.Api.PostAsync("cloud/b6co/Version", null)).IsSuccessStatusCode, 45));
            Assert.True(await Api.EventuallyAsync(async () => (await tunnel.GetAsync("adminapi/systems/version")).IsSuccessStatusCode, 45));
        }

        [Fact]
        public async Task B8_DownloadsTheNewerPackageOfTheUpdateServer()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // a fresh install has auto-upgrade on, the model's default
            Assert.True(JsonNode.Parse(await admin.GetStringAsync("adminapi/sysconfigs"))!["data"]!["autoUpgrade"]!.GetValue<bool>());

            // the hosted service first waits 10 minutes, so its upgrade service runs here, on the host's database
            var services = new ServiceCollection().AddLogging();
            var database = new Dictionary<string, string?> { ["SqlDbContext:ConnectionString"] = $"Data Source={Path.Combine(this.host.Folder, "db", "5k.db")}" };
            services.AddSqlDbContext(new ConfigurationBuilder().AddInMemoryCollection(database).Build());
            services.Configure<AutoUpgraderOptions>(options => { options.Enable = true; options.Address = new Uri(this.outside.Api.BaseAddress!, "upgrade/latest"); });
            using var provider = services.BuildServiceProvider();
            using var scope = provider.CreateScope();
            var upgrader = ActivatorUtilities.CreateInstance<AutoUpgradeService>(scope.ServiceProvider);
            try
            {
                // the installer is a Windows program: starting it fails here
                await Assert.ThrowsAsync<Win32Exception>(() => upgrader.UpgradeAsync(CancellationToken.None));
                Assert.Equal("installer", File.ReadAllText("upgradepackage.exe"));
            }
            finally
            {
                File.Delete("upgradepackage.exe");
            }
        }

        /// <summary>
        /// Asks the IoT stand-in for the account of a user id, with the authorization of the bound community.
        /// </summary>
        private async Task<JsonElement> GetIotAccountAsync(string userId)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, $"api/accounts/{userId}");
            request.Headers.TryAddWithoutValidation("Authorization", OutsideServersFixture.IotAuthorization);
            var result = await (await this.outside.Api.SendAsync(request)).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(0, result.GetProperty("code").GetInt32());
            return result.GetProperty("data");
        }
    }

    /// <summary>
    /// B7: with the face API down, face checks are off and the API is not called.
    /// </summary>
    public class FaceApiDownTests
    {
        [Fact]
        public async Task B7_FaceChecksAreSkippedWhileTheFaceApiIsDown()
        {
            using var host = HostFixture.StartWith("--IBaidubceFaceApi:HttpHost=http://127.0.0.1:1/ --IBaidubceFaceApi:Endpoint=http://127.0.0.1:1/oauth/2.0/token");
            using var admin = await host.CreateAdminClientAsync();
            Assert.True((await (await admin.PostAsJsonAsync("adminapi/faces", new { base64 = Photos.Small })).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetBoolean());

            var house = await (await admin.PostAsJsonAsync("adminapi/houses", new { name = "B7", houseType = 4, citizenshipImageBase64 = Photos.IdCard })).Content.ReadFromJsonAsync<JsonElement>();
            var face = await (await admin.PostAsJsonAsync($"adminapi/houses/{house.GetProperty("data").GetProperty("id").GetString()}/faces", new { data = Photos.Face })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(0, face.GetProperty("code").GetInt32());
            Assert.DoesNotContain("oauth/2.0/token", host.Output);
        }
    }
}
