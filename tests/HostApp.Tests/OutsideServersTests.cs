/*
 * Runs end-to-end tests against the outside fixture's host and the Servers process it points at.
 * They cover binding and unbinding a community, face checks, IoT accounts for intercom machines,
 * and cloud commands sent through the servers. They also cover the tunnel, the start of an already
 * bound host, and the upgrade download. Tests that need the binding call BindAsync, which binds
 * once. A3 clears Bound to test unbinding and binds again at its end. B6 and B7 start hosts of
 * their own, and B7's class belongs to no collection. Photos holds the base64 pictures used as
 * inputs.
 */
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
        /// <summary>
        /// A7 expects it not to match IdCard, A8 expects it to pass the face check, and N3 stores
        /// it through the cloud.
        /// </summary>
        public const string Face = "iVBORw0KGgoAAAANSUhEUgAAAHgAAAB4CAIAAAC2BqGFAAAAs0lEQVR42u3QQQ0AAAgEoOs/QxjHWLbQDxsJyHRxIApEi0a0aNEWRItGtGjRFkSLRrRo0YgWjWjRohEtGtGiRSNaNKJFi0a0aESLFo1o0YgWLRrRohEtWjSiRSNatGhEi0a0aNGIFo1o0aIRLRrRokUjWjSiRYtGtGhEixaNaNGIFi0a0aIRLVo0okUjWrRoRItGtGjRiBaNaNGiES0a0aJFI1o0okWLRrRoRIsWjWjRiP63TOPjZEMrNvUAAAAASUVORK5CYII=";
        /// <summary>
        /// The ID card picture of visitors in A7 and B7; A7 also enrols it as a face.
        /// </summary>
        public const string IdCard = "iVBORw0KGgoAAAANSUhEUgAAAIIAAACgCAIAAABPBSOXAAAA80lEQVR42u3RQQ0AAAjEsNOJEiQiCxk8aDIFa6pH58UCDMKAQRgwCAMGYcAgDBiEAYMwYBAGDMKAQRgwCAMGYcAgDBiEAYMwYBAGYcAgDBiEAYMwYBAGDMKAQRgwCAMGYcAgDBiEAYMwYBAGDMKAQRgwCAMGFzAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIRBGDAIAwZhwCAMGIQBgzBgEAYMwoBBGDAIAwZhwCAMGIQBgzBgEIavLfm8KB+uUL32AAAAAElFTkSuQmCC";
        /// <summary>
        /// A8 expects it to be rejected as too small; B7 expects it to pass while the face API is
        /// down.
        /// </summary>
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
            // t1 is the tunnel client id the fixture's host was started with.
            using var tunnel = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.outside.TunnelPort}/t1/") };
            // Before binding, the community read through the host carries the authorization the
            // servers were started with.
            var community = await admin.GetOkAsync($"adminapi/sysconfigs/ThirdCloudCommunities/{OutsideServersFixture.CommunityId}");
            Assert.Equal(OutsideServersFixture.IotAuthorization, community.Str("iotAuthorization"));

            // BindAsync binds here or finds the community already bound by an earlier test.
            await this.outside.BindAsync(admin);
            var config = await admin.GetOkAsync("adminapi/sysconfigs");
            Assert.True(config.GetProperty("useRemoteIntercom").GetBoolean());
            Assert.Equal(OutsideServersFixture.CommunityId, config.Str("remoteCommunityId"));

            // Cleared before unbinding so that later BindAsync calls, including the one below,
            // bind again.
            this.outside.Bound = false;
            Assert.True((await admin.OkAsync(HttpMethod.Delete, "adminapi/sysconfigs/ThirdCloudCommunities")).GetBoolean());
            config = await admin.GetOkAsync("adminapi/sysconfigs");
            Assert.False(config.GetProperty("useRemoteIntercom").GetBoolean());
            // Once unbound, the servers answer commands for the community with NotFound.
            Assert.Equal(HttpStatusCode.NotFound, (await this.outside.Api.PostAsync($"cloud/{OutsideServersFixture.CommunityId}/Version", null)).StatusCode);
            // The tunnel closes some time after unbinding, so its NotFound is polled for, up to
            // 45.
            Assert.True(await Api.EventuallyAsync(async () => (await tunnel.GetAsync("adminapi/systems/version")).StatusCode == HttpStatusCode.NotFound, 45));

            // Binding again leaves the fixture bound for the tests that follow.
            await this.outside.BindAsync(admin);
            Assert.Equal(0, (await this.outside.CloudAsync("Version")).GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task A7_EnrolsAVisitorFaceOnlyWhenItMatchesTheIdCardPhoto()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // A visitor (houseType 4) is made with an ID card picture that later face uploads are
            // compared with.
            var houseId = (await admin.OkAsync(HttpMethod.Post, "adminapi/houses", new { name = "A7", houseType = 4, citizenshipImageBase64 = Photos.IdCard })).Str("id");

            // A face that differs from the ID card picture gives the face_not_match message.
            Assert.Equal(Resx.face_not_match, (await admin.CallAsync(HttpMethod.Post, $"adminapi/houses/{houseId}/faces", new { data = Photos.Face })).Str("message"));
            // The ID card picture itself is accepted as the face.
            await admin.OkAsync(HttpMethod.Post, $"adminapi/houses/{houseId}/faces", new { data = Photos.IdCard });
        }

        [Fact]
        public async Task A8_ChecksThatThePhotoHoldsOneFaceLargeEnough()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // Each check posts the base64 text; a picture with one face large enough answers data
            // true, the others a message.
            Task<JsonElement> CheckAsync(string base64) => admin.CallAsync(HttpMethod.Post, "adminapi/faces", new { base64 });

            Assert.True((await CheckAsync(Photos.Face)).GetProperty("data").GetBoolean());
            Assert.Equal(Resx.face_is_too_small, (await CheckAsync(Photos.Small)).Str("message"));
            // The third input is expected to give the no_face message.
            Assert.Equal(Resx.no_face, (await CheckAsync("bm90IGFuIGltYWdl")).Str("message"));
        }

        [Fact]
        public async Task A12_AnIntercomEntranceMachineGetsAnIotAccount()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            // A random account keeps this machine apart from others made on the shared host.
            var account = "a12" + Random.Shared.Next(100000, 999999);
            // With useIntercom on, the response carries an intercom user id and login token.
            var data = await admin.OkAsync(HttpMethod.Post, "adminapi/entrancemachines", new { name = account, loginAccount = account, loginPassword = "123456", roomStructId = "RS0", useIntercom = true });

            var created = await this.GetIotAccountAsync(data.Str("intercomUserId"));
            // The servers report the account as not newly created, so it was made with the
            // machine, and its token matches the host's.
            Assert.False(created.GetProperty("isNewCreate").GetBoolean());
            Assert.Equal(data.Str("intercomLoginToken"), created.Str("loginToken"));
        }

        [Fact]
        public async Task A15_AnIntercomHouseholdDoorMachineGetsAnIotAccount()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            var roomId = (await admin.CreateBuildingAsync())["栋1单元101室"];
            // The create call answers 1 rather than the machine, so its data is read back by
            // listing the new room.
            Assert.Equal(1, (await admin.OkAsync(HttpMethod.Post, "adminapi/roomentrancemachines", new { name = "A15", roomStructId = roomId, useIntercom = true })).GetInt32());

            // Assert.Single also checks that the new room holds just this one machine.
            var machine = Assert.Single((await admin.GetOkAsync($"adminapi/roomentrancemachines?pageIndex=0&pageSize=10&roomStructId={roomId}")).Items());
            Assert.False((await this.GetIotAccountAsync(machine.Str("intercomUserId"))).GetProperty("isNewCreate").GetBoolean());
        }

        [Fact]
        public async Task N3_AnswersEachCloudCommand()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            // A random 137 number lets the cloud commands below find this resident by telephone.
            var tel = "137" + Random.Shared.Next(10000000, 99999999);
            var houseId = (await admin.OkAsync(HttpMethod.Post, "adminapi/houses", new { name = "N3", telephone = tel })).Str("id");

            var version = await admin.GetOkAsync("adminapi/systems/version");
            // The cloud Version answer must equal the version the admin API reports.
            Assert.Equal(version.GetString(), (await this.outside.CloudAsync("Version")).Str("data"));
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            // Logs takes a start time and returns log text, which for today contains today's date.
            Assert.Contains(today, (await this.outside.CloudAsync("Logs", today + " 00:00:00")).GetProperty("data").GetString());
            // 4000 lines of 80 characters make a file of about 316 KB; the answer must exceed 120
            // KB, begin with a whole line and end with the last line.
            var lines = Enumerable.Range(0, 4000).Select(i => $"2020-01-02 10:00:00 line {i:D4} {new string('x', 50)}").ToArray();
            // The file goes into the host's logs folder under that day's name.
            File.WriteAllLines(Path.Combine(this.host.Folder, "logs", "log20200102.txt"), lines);
            var tail = (await this.outside.CloudAsync("Logs", "2020-01-02 00:00:00")).GetProperty("data").GetString()!;
            Assert.True(tail.Length > 120 * 1024);
            Assert.StartsWith("2020-01-02", tail);
            Assert.EndsWith(lines[^1], tail.TrimEnd());

            // UpdateHouse finds the resident by telephone; the stored cloud id is read back
            // through the admin API.
            Assert.Equal(0, (await this.outside.CloudAsync("UpdateHouse", new { tel, cloudId = "cloud-n3", cloudAccount = "account-n3", otherIntercoms = new[] { "x" } })).GetProperty("code").GetInt32());
            Assert.Equal("cloud-n3", (await admin.GetOkAsync($"adminapi/houses/{houseId}")).Str("cloudId"));
            // UpdateFace stores the face for the resident found by telephone.
            Assert.Equal(0, (await this.outside.CloudAsync("UpdateFace", new { tel, faceBase64 = Photos.Face })).GetProperty("code").GetInt32());
            Assert.Equal(Photos.Face, (await admin.GetOkAsync($"adminapi/houses/{houseId}/faces"))[0].Str("data"));
            // Machine answers an array for the resident.
            Assert.Equal(JsonValueKind.Array, (await this.outside.CloudAsync("Machine", new { tel })).GetProperty("data").ValueKind);
            // DeleteFace removes it again, leaving the face list empty.
            Assert.Equal(0, (await this.outside.CloudAsync("DeleteFace", new { tel })).GetProperty("code").GetInt32());
            Assert.Empty((await admin.GetOkAsync($"adminapi/houses/{houseId}/faces")).EnumerateArray());
            // An unknown action answers code 1.
            Assert.Equal(1, (await this.outside.CloudAsync("99")).GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task N4_ARequestReachesTheHostThroughTheTunnel()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            await this.outside.BindAsync(admin);
            using var tunnel = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.outside.TunnelPort}/t1/") };

            // The tunnel may connect some time after binding, so it is polled, up to 45.
            Assert.True(await Api.EventuallyAsync(async () => (await tunnel.GetAsync("adminapi/systems/version")).IsSuccessStatusCode, 45));
            // Signing in through the tunnel returns the account, a full round trip to the host.
            Assert.Equal("admin", (await tunnel.OkAsync(HttpMethod.Post, "adminapi/systems", new { account = "admin", password = "123456" })).Str("account"));
        }

        [Fact]
        public async Task B6_ABoundHostConnectsToTheCloudAndTheTunnelAtStart()
        {
            // A separate host with tunnel id b6 and community b6co, so the shared fixture's
            // binding is untouched.
            using var first = HostFixture.StartWith(this.outside.HostArguments("b6"));
            using (var admin = await first.CreateAdminClientAsync())
            {
                await admin.OkAsync(HttpMethod.Put, "adminapi/sysconfigs/ThirdCloudCommunities/b6co");
            }
            // Stopped but not disposed, so its folder and stored binding remain for the next host.
            first.Stop();

            // The second host gets no bind call; answering through the cloud and the tunnel shows
            // it reconnects at start from the stored binding.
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
            // A separate provider over the host's database file, with the upgrade address set to
            // the servers' upgrade endpoint.
            var database = new Dictionary<string, string?> { ["SqlDbContext:ConnectionString"] = $"Data Source={Path.Combine(this.host.Folder, "db", "5k.db")}" };
            services.AddSqlDbContext(new ConfigurationBuilder().AddInMemoryCollection(database).Build());
            services.Configure<AutoUpgraderOptions>(options => { options.Enable = true; options.Address = new Uri(this.outside.Api.BaseAddress!, "upgrade/latest"); });
            using var provider = services.BuildServiceProvider();
            using var scope = provider.CreateScope();
            // Created from the scope so it gets the scoped database context.
            var upgrader = ActivatorUtilities.CreateInstance<AutoUpgradeService>(scope.ServiceProvider);
            try
            {
                // the installer is a Windows program: starting it fails here
                await Assert.ThrowsAsync<Win32Exception>(() => upgrader.UpgradeAsync(CancellationToken.None));
                // The package lands as upgradepackage.exe in the test's working directory, holding
                // the content the fixture wrote into the package folder.
                Assert.Equal("installer", File.ReadAllText("upgradepackage.exe"));
            }
            finally
            {
                // Deleted in finally, so no package stays in the working directory.
                File.Delete("upgradepackage.exe");
            }
        }

        /// <summary>
        /// Asks the IoT stand-in for the account of a user id, with the authorization of the bound community.
        /// </summary>
        private async Task<JsonElement> GetIotAccountAsync(string userId)
        {
            // Posts to the servers' account endpoint with the community's authorization; the code
            // must be 0, and the data part is returned.
            using var request = new HttpRequestMessage(HttpMethod.Post, $"api/accounts/{userId}");
            request.Headers.TryAddWithoutValidation("Authorization", OutsideServersFixture.IotAuthorization);
            var result = await this.outside.Api.SendAsync(request).ReadAsync();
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
            // Both face API addresses point at port 1 on loopback.
            using var host = HostFixture.StartWith("--IBaidubceFaceApi:HttpHost=http://127.0.0.1:1/ --IBaidubceFaceApi:Endpoint=http://127.0.0.1:1/oauth/2.0/token");
            using var admin = await host.CreateAdminClientAsync();
            // With face checks off, the small picture passes.
            Assert.True((await admin.OkAsync(HttpMethod.Post, "adminapi/faces", new { base64 = Photos.Small })).GetBoolean());

            // A visitor with an ID card picture, as in A7, whose differing face is then enrolled
            // without a match check.
            var house = (await admin.OkAsync(HttpMethod.Post, "adminapi/houses", new { name = "B7", houseType = 4, citizenshipImageBase64 = Photos.IdCard })).Str("id");
            await admin.OkAsync(HttpMethod.Post, $"adminapi/houses/{house}/faces", new { data = Photos.Face });
            // The host's output never shows the token endpoint.
            Assert.DoesNotContain("oauth/2.0/token", host.Output);
        }
    }
}
