/*
 * Drives the started host over HTTP through the shared HostFixture in the "host" collection, which
 * xUnit runs one test at a time. Each test makes its own data, with Unique() in names, phone
 * numbers, accounts and card numbers, so rows left by other tests don't collide with its filters
 * and totals. Admin calls use a logged-in admin client. Device-side calls use plain clients that
 * log in or post to api routes, and DeviceMqtt connects as a device to receive the local MQTT
 * messages that admin changes push to it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using Application;
using Application.LocalMqtts;
using Xunit;
using static HostApp.Tests.Api;

namespace HostApp.Tests
{
    /// <summary>
    /// The admin jobs A2-A23 and the anonymous routes U1-U5, run through the started host on data made through the API.
    /// </summary>
    [Collection("host")]
    public class AdminJobsTests
    {
        private static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;
        private readonly HostFixture host;

        public AdminJobsTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Makes a resident whose phone number is 139 followed by Unique(), so the
        /// duplicate-telephone rule does not trip across tests; houseType defaults to 0, and image
        /// is sent as the ID-card photo, which A7 needs for visitors.
        /// </summary>
        private static Task<JsonElement> AddHouseAsync(HttpClient admin, int houseType = 0, string? image = null)
        {
            return admin.OkAsync(Post, "adminapi/houses", new { houseType, name = "住户" + Unique()[..3], telephone = "139" + Unique(), citizenshipImageBase64 = image });
        }

        /// <summary>
        /// Makes an entrance machine with a unique login account; A18 and A21 log in as the machine
        /// with the password p set here.
        /// </summary>
        private static Task<JsonElement> AddEntranceMachineAsync(HttpClient admin, string roomStructId)
        {
            return admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId, name = "门口机", loginAccount = "em" + Unique(), loginPassword = "p" });
        }

        [Fact]
        public async Task A2_SettingsAreReadAndTheLanPlanIsChecked()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // The root of the room tree is expected to have the id RS0.
            Assert.Equal("RS0", (await admin.GetOkAsync("adminapi/roomstructs/Trees"))[0].Str("id"));
            var edit = new { name = "测试小区", address = "地址", tel = "1", faceScheme = 1, startIP = "10.77.0.10", subnetMask = "255.255.0.0", gateway = "10.77.0.1", dns = "10.77.0.1", logsRetainDays = 30, upgradePackageProtectDays = 2 };

            Assert.True((await admin.OkAsync(Put, "adminapi/sysconfigs", edit)).GetBoolean());
            Assert.Equal("10.77.0.10", (await admin.GetOkAsync("adminapi/sysconfigs")).Str("startIP"));
            // Saving the settings renames the root node to the community name, in both name and
            // full name.
            var root = (await admin.GetOkAsync("adminapi/roomstructs/Trees"))[0];
            Assert.Equal(("测试小区", "测试小区"), (root.Str("name"), root.Str("fullName")));
            Assert.Equal(string.Format(Resx.invalid_ip, "10.78.0.10"), await admin.FailAsync(Put, "adminapi/sysconfigs", edit with { startIP = "10.78.0.10" }));
            Assert.Equal("社区名称不能为空", await admin.FailAsync(Put, "adminapi/sysconfigs", edit with { name = "" }));
        }

        [Fact]
        public async Task A3_A12_A15_U4_CloudCommunityIsBound_AndTheIotServersFailureIsReported()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            using var anonymous = this.host.CreateClient();
            // Community c9 is found both through the anonymous thirdCloudApi route and through the
            // admin settings route.
            Assert.Equal("c9", (await anonymous.GetOkAsync("thirdCloudApi/Communities/c9")).Str("id"));
            Assert.Equal("c9", (await admin.GetOkAsync("adminapi/sysconfigs/ThirdCloudCommunities/c9")).Str("id"));
            var nodes = await admin.CreateBuildingAsync();
            // An entrance machine with useIntercom set exists before the community is bound.
            var em = await admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋"], name = "云", loginAccount = "em" + Unique(), loginPassword = "p", useIntercom = true });
            try
            {
                // binding asks the IoT server for the intercom machines' accounts
                Assert.NotEmpty((await admin.FailAsync(Put, "adminapi/sysconfigs/ThirdCloudCommunities/c9"))!);
                // After the failed bind the settings keep useRemoteIntercom off.
                Assert.False((await admin.GetOkAsync("adminapi/sysconfigs")).GetProperty("useRemoteIntercom").GetBoolean());
                // Deleting the intercom machine leaves none whose accounts the IoT server must
                // give, so the bind below succeeds.
                await admin.OkAsync(Delete, $"adminapi/entrancemachines/{em.Str("id")}");

                await admin.OkAsync(Put, "adminapi/sysconfigs/ThirdCloudCommunities/c9");
                var config = await admin.GetOkAsync("adminapi/sysconfigs");
                Assert.True(config.GetProperty("useRemoteIntercom").GetBoolean());
                Assert.Equal("c9", config.Str("remoteCommunityId"));
                // With remote intercom on, adding an intercom entrance machine or household door
                // machine fails with a non-empty message, as each needs an account from the IoT
                // server.
                Assert.NotEmpty((await admin.FailAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋"], name = "云", loginAccount = "em" + Unique(), loginPassword = "p", useIntercom = true }))!);
                Assert.NotEmpty((await admin.FailAsync(Post, "adminapi/roomentrancemachines", new { roomStructId = nodes["栋1单元101室"], name = "云", useIntercom = true }))!);
            }
            finally
            {
                // Unbinding in finally leaves remote intercom off for the other tests on the
                // shared host, even when an assertion above fails.
                await admin.OkAsync(Delete, "adminapi/sysconfigs/ThirdCloudCommunities");
            }
            Assert.False((await admin.GetOkAsync("adminapi/sysconfigs")).GetProperty("useRemoteIntercom").GetBoolean());
        }

        [Fact]
        public async Task A4_RoomTreeIsBuiltEditedAndDeleted_AndListedByMachine()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            // A room added under the unit gets a full name that joins the unit's full name with
            // its own name.
            var room = await admin.OkAsync(Post, "adminapi/roomstructs", new { parentID = nodes["栋1单元"], isRoom = true, name = "103室" });
            Assert.EndsWith("栋1单元103室", room.Str("fullName"));
            // A name that isn't a number followed by a unit, such as abc, is refused.
            Assert.Equal("结构名称为数字加单位组成", await admin.FailAsync(Post, "adminapi/roomstructs", new { parentID = nodes["栋1单元"], name = "abc" }));

            await admin.OkAsync(Put, $"adminapi/roomstructs/{room.Str("id")}", new { name = "104室", nickName = "四" });
            // Rooms appear in the tree only with isIncludeRoom=true, so the rename is checked on
            // that tree.
            var tree = (await admin.GetOkAsync("adminapi/roomstructs/Trees?isIncludeRoom=true")).ToString();
            Assert.Contains("栋1单元104室", tree);
            Assert.DoesNotContain("栋1单元103室", tree);
            Assert.True((await admin.OkAsync(Delete, $"adminapi/roomstructs/{room.Str("id")}")).GetBoolean());
            Assert.DoesNotContain(room.Str("id"), (await admin.GetOkAsync("adminapi/roomstructs/Trees?isIncludeRoom=true")).ToString());

            var em = await AddEntranceMachineAsync(admin, nodes["栋1单元"]);
            // The machine tree lists the new entrance machine together with the unit node it sits
            // under.
            var machineTree = (await admin.GetOkAsync("adminapi/roomstructs/MachineTrees")).ToString();
            Assert.Contains(em.Str("id"), machineTree);
            Assert.Contains(nodes["栋1单元"], machineTree);
        }

        [Fact]
        public async Task A5_ResidentsAreAddedFilteredEditedAndDeleted()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // Both residents' phone numbers start with this prefix, so filtering on it finds
            // exactly these two.
            var phone = "136" + Unique();
            var first = await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, name = "甲", telephone = phone + "1", citizenshipNumber = phone + "X", identityType = 10 });
            // An id given in the query string becomes the new resident's id.
            var second = await admin.OkAsync(Post, "adminapi/houses?id=h" + phone, new { houseType = 0, name = "乙", telephone = phone + "2" });
            Assert.Equal("h" + phone, second.Str("id"));

            // The telephone filter matches both numbers sharing the prefix, so the total is 2
            // while a page size of 1 returns one item.
            var page = await admin.GetOkAsync($"adminapi/houses?pageIndex=0&pageSize=1&telephone={phone}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            Assert.Single(page.Items());
            Assert.Equal(phone + "X", (await admin.GetOkAsync($"adminapi/houses/{first.Str("id")}")).Str("citizenshipNumber"));
            // A third resident with the first resident's number is refused with
            // duplicate_telephone.
            Assert.Equal(Resx.duplicate_telephone, await admin.FailAsync(Post, "adminapi/houses", new { houseType = 0, name = "丙", telephone = phone + "1" }));

            Assert.True((await admin.OkAsync(Put, $"adminapi/houses/{second.Str("id")}", new { houseType = 0, name = "乙改", telephone = phone + "2" })).GetBoolean());
            Assert.Equal("乙改", (await admin.GetOkAsync($"adminapi/houses/{second.Str("id")}")).Str("name"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/houses/{second.Str("id")}")).GetBoolean());
            // After the second resident is deleted, only the first still matches the prefix.
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/houses?pageIndex=0&pageSize=10&telephone={phone}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A6_CardsAreIssuedEditedAndWithdrawn()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var house = (await AddHouseAsync(admin)).Str("id");
            var number = "A6" + Unique();
            // The spaces around the card number are trimmed before it is stored.
            var card = await admin.OkAsync(Post, $"adminapi/houses/{house}/Cards", new { data = $" {number} " });
            Assert.Equal(number, card.Str("data"));
            await admin.OkAsync(Post, $"adminapi/houses/{house}/Cards", new { data = number + "b" });
            // One resident can hold both cards.
            Assert.Equal(2, (await admin.GetOkAsync($"adminapi/houses/{house}/Cards")).GetArrayLength());

            // Only expiredDate is sent, and it comes back in yyyy-MM-dd HH:mm:ss form.
            var edited = await admin.OkAsync(Put, $"adminapi/houses/{house}/Cards/{card.Str("id")}", new { expiredDate = "2031-02-03 04:05:06" });
            Assert.Equal("2031-02-03 04:05:06", edited.Str("expiredDate"));
            // Card numbers are unique across residents: the same number on a second resident is
            // refused.
            Assert.Equal(Resx.duplicate_card_number, await admin.FailAsync(Post, $"adminapi/houses/{(await AddHouseAsync(admin)).Str("id")}/Cards", new { data = number }));
            Assert.Equal("卡号不能为空", await admin.FailAsync(Post, $"adminapi/houses/{house}/Cards", new { data = "" }));

            Assert.True((await admin.OkAsync(Delete, $"adminapi/houses/{house}/Cards/{card.Str("id")}")).GetBoolean());
            // Withdrawing the first card leaves only the one whose number ends in b.
            Assert.Equal(number + "b", Assert.Single((await admin.GetOkAsync($"adminapi/houses/{house}/Cards")).EnumerateArray()).Str("data"));
        }

        [Fact]
        public async Task A7_FacesAreEnrolled_AndAVisitorsFaceGoesToTheFaceServer()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var house = (await AddHouseAsync(admin)).Str("id");
            var face = await admin.OkAsync(Post, $"adminapi/houses/{house}/faces", new { data = "aGVsbG8=", expiredData = "2030-01-01 00:00:00" });
            // A second face for the same resident is refused with faceCountLimit, so one face
            // reaches the limit here.
            Assert.Equal(Resx.faceCountLimit, await admin.FailAsync(Post, $"adminapi/houses/{house}/faces", new { data = "aGVsbG8=" }));
            Assert.Equal("无效的base64格式", await admin.FailAsync(Post, $"adminapi/houses/{house}/faces", new { data = "not base64!" }));

            // A date-only expiredData in the query is stored as that day at midnight.
            Assert.True((await admin.OkAsync(Put, $"adminapi/houses/{house}/faces/{face.Str("id")}?expiredData=2031-01-01")).GetBoolean());
            Assert.Equal("2031-01-01 00:00:00", (await admin.GetOkAsync($"adminapi/houses/{house}/faces"))[0].Str("expiredData"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/houses/{house}/faces/{face.Str("id")}")).GetBoolean());
            Assert.Equal(0, (await admin.GetOkAsync($"adminapi/houses/{house}/faces")).GetArrayLength());

            // a visitor's face is matched with the ID-card photo: refused without the photo; a failing face server is logged and let through
            var visitor = (await AddHouseAsync(admin, houseType: 4)).Str("id");
            // A visitor is a resident of houseType 4; without the ID-card photo the face is
            // refused.
            Assert.Equal(Resx.invalid_visitor_idcard_image, await admin.FailAsync(Post, $"adminapi/houses/{visitor}/faces", new { data = "aGVsbG8=" }));
            var withPhoto = (await AddHouseAsync(admin, houseType: 4, image: "aWRjYXJk")).Str("id");
            // With a photo the face is added even though the face server fails; the failure is
            // logged, and the host's output is expected to contain that text.
            await admin.OkAsync(Post, $"adminapi/houses/{withPhoto}/faces", new { data = "aGVsbG8=" });
            Assert.Contains("人脸检测异常", this.host.Output);
        }

        [Fact]
        public async Task A8_FaceCheckAnswersWhenTheFaceServerFails()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // The face check answers true even though the face server fails.
            Assert.True((await admin.OkAsync(Post, "adminapi/faces", new { base64 = "aGVsbG8=" })).GetBoolean());
        }

        [Fact]
        public async Task A9_ResidentsAreLinkedToEntranceMachines_AndTheMachineGetsThem()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            // em1 is placed under the unit and em2 under the building.
            var em1 = (await AddEntranceMachineAsync(admin, nodes["栋1单元"])).Str("id");
            var em2 = (await AddEntranceMachineAsync(admin, nodes["栋"])).Str("id");
            var resident = await AddHouseAsync(admin);
            var house = resident.Str("id");
            var other = (await AddHouseAsync(admin)).Str("id");
            // The device connects as em1 and subscribes to the shared local topic and to its own
            // local/em1 topic.
            await using var device = await DeviceMqtt.ConnectAsync(this.host, em1, "local", "local/" + em1);

            // Linking the resident to both machines returns 2, and em1 then receives
            // House_AddOrUpdate carrying that resident.
            Assert.Equal(2, (await admin.OkAsync(Post, $"adminapi/houses/{house}/entranceMachines", new[] { em1, em2 })).GetInt32());
            Assert.Equal(house, (await device.NextAsync(LocalMessageType.House_AddOrUpdate)).Data.Str("id"));
            // A second resident on em1 makes that machine's list two long for the paging check.
            await admin.OkAsync(Post, $"adminapi/houses/{other}/entranceMachines", new[] { em1 });
            Assert.Equal(2, (await admin.GetOkAsync($"adminapi/houses/{house}/entranceMachines")).GetArrayLength());
            // Page 1 at size 1 holds the second of em1's two links; the view joins the resident's
            // name, the machine's name and the full name of the node the machine sits under.
            var page = await admin.GetOkAsync($"adminapi/entrancemachines/{em1}/houses?pageIndex=1&pageSize=1");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            var view = Assert.Single(page.Items());
            Assert.Equal((house, resident.Str("name"), "门口机"), (view.Str("houseId"), view.Str("houseName"), view.Str("emName")));
            Assert.EndsWith("栋1单元", view.Str("fullName"));

            // Unlinking the resident from em1 pushes House_Delete for that resident to em1.
            Assert.True((await admin.OkAsync(Delete, $"adminapi/houses/{house}/entranceMachines/{em1}")).GetBoolean());
            Assert.Equal(house, (await device.NextAsync(LocalMessageType.House_Delete)).Data.Str("id"));
            Assert.Equal(em2, Assert.Single((await admin.GetOkAsync($"adminapi/houses/{house}/entranceMachines")).EnumerateArray()).Str("entranceMachineId"));
            // An unknown machine id is refused with foreign_ke__does_not_exist.
            Assert.Equal(Resx.foreign_ke__does_not_exist, await admin.FailAsync(Post, $"adminapi/houses/{house}/entranceMachines", new[] { "nope" }));
        }

        [Fact]
        public async Task A10_ResidentsAreLinkedToRooms_AndToTheEntranceMachinesAbove()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var em = (await AddEntranceMachineAsync(admin, nodes["栋1单元"])).Str("id");
            var house = (await AddHouseAsync(admin)).Str("id");

            // Linking the resident to two rooms returns 2.
            Assert.Equal(2, (await admin.OkAsync(Post, $"adminapi/houses/{house}/HouseRooms", new[] { nodes["栋1单元101室"], nodes["栋1单元102室"] })).GetInt32());
            Assert.Equal(2, (await admin.GetOkAsync($"adminapi/houses/{house}/HouseRooms")).GetArrayLength());
            // The resident is then also linked to the entrance machine of the unit above those
            // rooms.
            Assert.Contains((await admin.GetOkAsync($"adminapi/houses/{house}/entranceMachines")).EnumerateArray(), item => item.Str("entranceMachineId") == em);

            // The room link is removed by the room's own id.
            Assert.True((await admin.OkAsync(Delete, $"adminapi/houses/{house}/HouseRooms/{nodes["栋1单元102室"]}")).GetBoolean());
            Assert.EndsWith("栋1单元101室", Assert.Single((await admin.GetOkAsync($"adminapi/houses/{house}/HouseRooms")).EnumerateArray()).Str("fullName"));
            Assert.Equal(Resx.foreign_ke__does_not_exist, await admin.FailAsync(Post, $"adminapi/houses/{house}/HouseRooms", new[] { "nope" }));
        }

        [Fact]
        public async Task A11_CardsAreListedAndIssuedPerRoom()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var number = "B" + Unique();
            // Two card numbers are issued to room 101 in one batch.
            Assert.True((await admin.OkAsync(Post, $"adminapi/cards/batchInit?roomId={nodes["栋1单元101室"]}", new[] { number + "1", number + "2" })).GetBoolean());
            // A number already issued is refused even for another room.
            Assert.Equal(Resx.duplicate_card_number, await admin.FailAsync(Post, $"adminapi/cards/batchInit?roomId={nodes["栋1单元102室"]}", new[] { number + "2" }));

            var page = await admin.GetOkAsync($"adminapi/cards?pageIndex=0&pageSize=1&data={number}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            var card = Assert.Single(page.Items());
            // A listed card's name is the full name of its room.
            Assert.EndsWith("栋1单元101室", card.Str("name"));
            // EmptyRooms under the building lists room nodes only.
            Assert.All((await admin.GetOkAsync($"adminapi/cards/EmptyRooms?roomStructId={nodes["栋"]}")).EnumerateArray(), room => Assert.True(room.GetProperty("isRoom").GetBoolean()));

            // The card to delete is addressed by its cardId field.
            Assert.True((await admin.OkAsync(Delete, $"adminapi/cards/{card.Str("cardId")}")).GetBoolean());
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/cards?pageIndex=0&pageSize=10&data={number}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A12_EntranceMachinesAreKept_RebootedAndAskedForTheirLog()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var account = "em" + Unique();
            var em = await admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋1单元"], name = "一单元", loginAccount = account + "a", loginPassword = "p" });
            // The query string gives this machine its own id.
            var id = "em" + account;
            await admin.OkAsync(Post, $"adminapi/entrancemachines?id={id}", new { roomStructId = nodes["栋"], name = "大门", loginAccount = account + "b", loginPassword = "p" });
            // Reusing a login account is refused with account_repeat naming the account, and
            // result code 12.
            Assert.Equal(string.Format(Resx.account_repeat, account + "a"), await admin.FailAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋"], name = "x", loginAccount = account + "a", loginPassword = "p" }, code: 12));
            var page = await admin.GetOkAsync($"adminapi/entrancemachines?pageIndex=0&pageSize=1&loginAccount={account}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            // Of the two machines matching the account prefix, the one added second is expected on
            // the first page.
            Assert.Equal("大门", Assert.Single(page.Items()).Str("name"));

            Assert.True((await admin.OkAsync(Put, $"adminapi/entrancemachines/{id}", new { name = "南门", loginAccount = account + "b", loginPassword = "p", localIp = "10.99.0.9" })).GetBoolean());
            Assert.Equal("10.99.0.9", (await admin.GetOkAsync($"adminapi/entrancemachines/{id}")).Str("localIp"));
            // Rebooting a machine that isn't connected fails with deviceOffline and result code 1.
            Assert.Equal(Resx.deviceOffline, await admin.FailAsync(Post, $"adminapi/entrancemachines/{id}/reboots", code: 1));

            await using (var device = await DeviceMqtt.ConnectAsync(this.host, id, "local", "local/" + id))
            {
                // The online flag is polled through EventuallyAsync, as it is only expected to
                // turn true some time after the MQTT connection.
                Assert.True(await EventuallyAsync(async () => (await admin.GetOkAsync($"adminapi/entrancemachines/{id}")).GetProperty("isOnline").GetBoolean()));
                await admin.OkAsync(Post, $"adminapi/entrancemachines/{id}/reboots");
                // The reboot message arrives on the machine's own topic.
                Assert.Equal($"local/{id}", (await device.NextAsync(LocalMessageType.Reboot)).Topic);
                await admin.OkAsync(Post, $"adminapi/entrancemachines/{id}/debuglogs/2026-12-01");
                // The date in the route comes back as that day at midnight in yyyy-MM-dd HH:mm:ss
                // form.
                Assert.Equal("2026-12-01 00:00:00", (await device.NextAsync(LocalMessageType.EntDebugLog)).Data.GetString());
            }
            Assert.True((await admin.OkAsync(Delete, $"adminapi/entrancemachines/{em.Str("id")}")).GetBoolean());
        }

        [Fact]
        public async Task A13_CallingMachinesAreKept()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var account = "cm" + Unique();
            var cm = await admin.OkAsync(Post, "adminapi/callingmachines", new { name = "中心", loginAccount = account + "a", loginPassword = "p", roomStructId = nodes["栋"] });
            await admin.OkAsync(Post, "adminapi/callingmachines", new { name = "值班", loginAccount = account + "b", loginPassword = "p", roomStructId = nodes["栋1单元"] });
            // An empty name is refused.
            Assert.Equal("名称不能为空", await admin.FailAsync(Post, "adminapi/callingmachines", new { name = "", loginAccount = account + "c", loginPassword = "p", roomStructId = nodes["栋"] }));
            var page = await admin.GetOkAsync($"adminapi/callingmachines?pageIndex=0&pageSize=1&loginAccount={account}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            Assert.Single(page.Items());

            // The edit sends back the machine's current localIp and changes only its name.
            Assert.True((await admin.OkAsync(Put, $"adminapi/callingmachines/{cm.Str("id")}", new { name = "中心2", loginAccount = account + "a", loginPassword = "p", localIp = cm.Str("localIp") })).GetBoolean());
            Assert.Equal("中心2", (await admin.GetOkAsync($"adminapi/callingmachines/{cm.Str("id")}")).Str("name"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/callingmachines/{cm.Str("id")}")).GetBoolean());
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/callingmachines?pageIndex=0&pageSize=10&loginAccount={account}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A14_IndoorMachinesAreAddedOneOrManyAndDeleted()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            await admin.OkAsync(Post, "adminapi/indoormachines", new { roomStructId = nodes["栋1单元101室"], isMaster = true });
            // A second master in the same room is refused with duplicate_master.
            Assert.Equal(Resx.duplicate_master, await admin.FailAsync(Post, "adminapi/indoormachines", new { roomStructId = nodes["栋1单元101室"], isMaster = true }));
            // A batch over two rooms with subCount=1 returns 4, two per room, so room 101 ends
            // with 3 machines: the earlier one and these two.
            Assert.Equal(4, (await admin.OkAsync(Post, "adminapi/indoormachines/Batch?subCount=1", new[] { nodes["栋1单元101室"], nodes["栋1单元102室"] })).GetInt32());

            var page = await admin.GetOkAsync($"adminapi/indoormachines?pageIndex=0&pageSize=2&roomStructId={nodes["栋1单元101室"]}");
            Assert.Equal(3, page.GetProperty("totalCount").GetInt32());
            var ids = (await admin.GetOkAsync($"adminapi/indoormachines?pageIndex=0&pageSize=10&roomStructId={nodes["栋1单元101室"]}")).Items().Select(item => item.Str("iM_ID")).ToArray();
            Assert.True((await admin.OkAsync(Delete, $"adminapi/indoormachines/{ids[0]}")).GetBoolean());
            // The remaining two are deleted together, with their ids in the request body, and the
            // count is returned.
            Assert.Equal(2, (await admin.OkAsync(Delete, "adminapi/indoormachines", ids[1..])).GetInt32());
            Assert.Equal(0, (await admin.GetOkAsync($"adminapi/indoormachines?pageIndex=0&pageSize=10&roomStructId={nodes["栋1单元101室"]}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A15_HouseholdDoorMachinesAreKept_AndSearchedOnTheLan()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            Assert.Equal(1, (await admin.OkAsync(Post, "adminapi/roomentrancemachines", new { name = "门", roomStructId = nodes["栋1单元101室"] })).GetInt32());
            // The batch adds one household door machine to each of the two rooms, so room 101 now
            // has two.
            Assert.Equal(2, (await admin.OkAsync(Post, "adminapi/roomentrancemachines/batch", new { roomStructIds = new[] { nodes["栋1单元101室"], nodes["栋1单元102室"] } })).GetInt32());
            // A machine without a room is refused.
            Assert.Equal("请先选择所在房间", await admin.FailAsync(Post, "adminapi/roomentrancemachines", new { name = "门" }));

            var page = await admin.GetOkAsync($"adminapi/roomentrancemachines?pageIndex=0&pageSize=1&roomStructId={nodes["栋1单元101室"]}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            var id = Assert.Single(page.Items()).Str("rM_ID");
            // The edit answers with the number of machines changed, 1.
            Assert.Equal(1, (await admin.OkAsync(Put, $"adminapi/roomentrancemachines/{id}", new { name = "后门", localIp = "10.99.1.9", nightStartHour = 22 })).GetInt32());
            Assert.Equal("后门", (await admin.GetOkAsync($"adminapi/roomentrancemachines/{id}")).Str("name"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/roomentrancemachines/{id}")).GetBoolean());
            // The uri route is expected to answer with JSON null.
            Assert.Equal(JsonValueKind.Null, (await admin.GetOkAsync("adminapi/roomentrancemachines/uri")).ValueKind);
        }

        [Fact]
        public async Task A16_AlarmBoxesAreMadePerFloor_AndRebootedWhenOnline()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var unit = (await admin.CreateBuildingAsync())["栋1单元"];
            var range = await admin.GetOkAsync($"adminapi/multichannelalarms/RoomRange/{unit}");
            // The unit's RoomRange is expected to run from 1 to 2.
            Assert.Equal((1, 2), (range.GetProperty("start").GetInt32(), range.GetProperty("end").GetInt32()));
            // Two alarm boxes with 4 channels each; channel 1 of box 0 is bound to room 1 and
            // channel 1 of box 1 to room 2.
            var input = new { roomStructId = unit, multiChannelAlarmCount = 2, channelsPerAlarm = 4, channelRooms = new[] { new { alarmIndex = 0, channelIndex = 1, room = 1, alarmType = 1 }, new { alarmIndex = 1, channelIndex = 1, room = 2, alarmType = 2 } } };
            Assert.True((await admin.OkAsync(Post, "adminapi/multichannelalarms", input)).GetBoolean());

            var page = await admin.GetOkAsync($"adminapi/multichannelalarms?pageIndex=0&pageSize=1&roomStructId={unit}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            var id = Assert.Single(page.Items()).Str("id");
            Assert.True((await admin.OkAsync(Put, $"adminapi/multichannelalarms/{id}", new { name = "一层", num = "0101", localIp = "10.99.2.9" })).GetBoolean());
            // An edit without localIp is refused.
            Assert.Equal("局域网对讲ip不能为空", await admin.FailAsync(Put, $"adminapi/multichannelalarms/{id}", new { name = "一层", num = "0101" }));
            // Rebooting an alarm box that isn't connected fails with deviceOffline and result code
            // 20.
            Assert.Equal(Resx.deviceOffline, await admin.FailAsync(Post, $"adminapi/multichannelalarms/{id}/reboots", code: 20));

            await using (var device = await DeviceMqtt.ConnectAsync(this.host, id, "local", "local/" + id))
            {
                // The reboot is retried until it answers with code 0, which happens once the box's
                // connection is seen.
                Assert.True(await EventuallyAsync(async () => (await admin.CallAsync(Post, $"adminapi/multichannelalarms/{id}/reboots")).GetProperty("code").GetInt32() == 0));
                Assert.Equal($"local/{id}", (await device.NextAsync(LocalMessageType.Reboot)).Topic);
            }
            Assert.True((await admin.OkAsync(Delete, $"adminapi/multichannelalarms/{id}")).GetBoolean());
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/multichannelalarms?pageIndex=0&pageSize=10&roomStructId={unit}")).GetProperty("totalCount").GetInt32());
            // Adding another box after one was deleted brings the unit to 2, so adding does not
            // replace the unit's existing boxes.
            Assert.True((await admin.OkAsync(Post, "adminapi/multichannelalarms", new { roomStructId = unit, multiChannelAlarmCount = 1, channelsPerAlarm = 4 })).GetBoolean());
            Assert.Equal(2, (await admin.GetOkAsync($"adminapi/multichannelalarms?pageIndex=0&pageSize=10&roomStructId={unit}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A17_AnnouncementsAreWrittenAndPublished()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var em = (await AddEntranceMachineAsync(admin, nodes["栋1单元"])).Str("id");
            var title = "通知" + Unique();
            var first = await admin.OkAsync(Post, "adminapi/announcements", new { title, textContent = "停水" });
            var second = await admin.OkAsync(Post, "adminapi/announcements", new { title = title + "2", textContent = "停电" });
            Assert.Equal("公告标题不能为空", await admin.FailAsync(Post, "adminapi/announcements", new { title = "", textContent = "x" }));
            Assert.Equal(2, (await admin.GetOkAsync($"adminapi/announcements?pageIndex=0&pageSize=1&title={title}")).GetProperty("totalCount").GetInt32());
            Assert.True((await admin.OkAsync(Put, $"adminapi/announcements/{second.Str("id")}", new { title = title + "改", textContent = "停电" })).GetBoolean());
            Assert.Equal(title + "改", (await admin.GetOkAsync($"adminapi/announcements/{second.Str("id")}")).Str("title"));

            var id = first.Str("id");
            // Publishing to the machine returns 1; repeating the call, with the machine listed
            // twice, returns 0, so neither the repeat nor the duplicate adds a row.
            Assert.Equal(1, await (await admin.PostAsJsonAsync($"adminapi/announcements/{id}/entranceMachines", new[] { em })).Content.ReadFromJsonAsync<int>());
            Assert.Equal(0, await (await admin.PostAsJsonAsync($"adminapi/announcements/{id}/entranceMachines", new[] { em, em })).Content.ReadFromJsonAsync<int>());
            // Publishing to indoor machines is done by node ids, here the unit and the building,
            // and returns 2.
            Assert.Equal(2, await (await admin.PostAsJsonAsync($"adminapi/announcements/{id}/indoorMachines", new[] { nodes["栋1单元"], nodes["栋"] })).Content.ReadFromJsonAsync<int>());
            // The selected nodes are the entrance machine and the two nodes, 3 in all.
            Assert.Equal(3, (await admin.GetFromJsonAsync<string[]>($"adminapi/announcements/{id}/SelectedNodeIds"))!.Length);
            var publish = Assert.Single((await admin.GetOkAsync($"adminapi/announcementpublishes/EntranceMachines?pageIndex=0&pageSize=10&announcementId={id}")).Items());
            Assert.Equal((em, "门口机", title), (publish.Str("entranceMachineId"), publish.Str("emName"), publish.Str("title")));
            Assert.EndsWith("栋1单元", publish.Str("fullName"));
            var indoor = await admin.GetOkAsync($"adminapi/announcementpublishes/IndoorMachines?pageIndex=0&pageSize=1&announcementId={id}");
            Assert.Equal(2, indoor.GetProperty("totalCount").GetInt32());
            Assert.Equal(title, Assert.Single(indoor.Items()).Str("title"));

            Assert.True((await admin.OkAsync(Delete, "adminapi/announcementpublishes/EntranceMachines", new[] { publish.Str("aP_Id") })).GetBoolean());
            Assert.True((await admin.OkAsync(Delete, "adminapi/announcementpublishes/IndoorMachines", new[] { Assert.Single(indoor.Items()).Str("aP_Id") })).GetBoolean());
            // After one entrance-machine and one indoor publish row are deleted, one selected node
            // remains.
            Assert.Single((await admin.GetFromJsonAsync<string[]>($"adminapi/announcements/{id}/SelectedNodeIds"))!);
            Assert.True((await admin.OkAsync(Delete, $"adminapi/announcements/{id}")).GetBoolean());
            // After the first announcement is deleted, only the retitled second one matches the
            // title filter.
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/announcements?pageIndex=0&pageSize=10&title={title}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A18_U5_MediaArePackedPublishedAndDownloaded()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var em = (await AddEntranceMachineAsync(admin, nodes["栋"])).Str("id");
            var type = "T" + Unique();
            await using var device = await DeviceMqtt.ConnectAsync(this.host, em, "local", "local/" + em);
            using var machine = this.host.CreateClient();
            // The machine logs in with its own account and the password p set when it was added.
            await machine.OkAsync(Post, "api/entrance/system/login", new { account = (await admin.GetOkAsync($"adminapi/entrancemachines/{em}")).Str("loginAccount"), password = "p" });
            // The machine reports its equipment type, which the position is linked to below.
            await machine.PostAsync("api/entrance/self/edit", new FormUrlEncodedContent(new Dictionary<string, string> { ["type"] = type, ["num"] = Unique() }));

            var position = await admin.OkAsync(Post, "adminapi/medias/position", new { name = "顶部", height = 300, width = 600 });
            await admin.OkAsync(Post, "adminapi/medias/position", new { name = "底部", height = 200, width = 600, y = 800 });
            // A height of 3000 is outside 1–1920, and the validation message is returned as the
            // error.
            Assert.Equal("The field Height must be between 1 and 1920.", await admin.FailAsync(Post, "adminapi/medias/position", new { name = "x", height = 3000, width = 600 }));
            var positionId = position.Str("id");
            // Linking the position to the machine's type pushes MP_AddOrUpdate for that position
            // to the machine.
            Assert.Equal(1, (await admin.OkAsync(Post, $"adminapi/medias/positioneqtype/{positionId}?name={type}")).GetInt32());
            Assert.Equal(positionId, (await device.NextAsync(LocalMessageType.MP_AddOrUpdate)).Data.Str("id"));
            Assert.Contains(type, (await admin.GetOkAsync("adminapi/medias/positioneqtypes")).EnumerateArray().Select(item => item.GetString()));
            Assert.True((await admin.OkAsync(Put, $"adminapi/medias/position/{positionId}", new { name = "顶部横幅", height = 300, width = 600 })).GetBoolean());
            Assert.True((await admin.GetOkAsync("adminapi/medias/position?pageIndex=0&pageSize=1")).GetProperty("totalCount").GetInt32() >= 2);

            var name = "广告" + Unique();
            // Both images go under the same form field, files.
            var images = new MultipartFormDataContent { { new StringContent(positionId), "positionId" }, { new StringContent(name), "name" }, { new StringContent("slide"), "way" } };
            images.Add(new ByteArrayContent("png1"u8.ToArray()), "files", "a.png");
            images.Add(new ByteArrayContent("jpg2"u8.ToArray()), "files", "b.jpg");
            Assert.True((await admin.OkAsync(Post, "adminapi/medias/content/image", images)).GetBoolean());
            var video = new MultipartFormDataContent { { new StringContent(positionId), "positionId" }, { new StringContent(name + "v"), "name" }, { new StringContent("50"), "volume" } };
            video.Add(new ByteArrayContent(new byte[1000]), "file", "v.mp4");
            Assert.True((await admin.OkAsync(Post, "adminapi/medias/content/video", video)).GetBoolean());

            var page = await admin.GetOkAsync($"adminapi/medias?pageIndex=0&pageSize=1&positionId={positionId}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            var content = (await admin.GetOkAsync($"adminapi/medias?pageIndex=0&pageSize=10&name={name}")).Items().Single();
            // The logged-in machine client downloads the content's resourceUrl as a zip holding
            // config.json, with way set to slide, and an entry resource/1.jpg.
            using (var zip = new System.IO.Compression.ZipArchive(await (await machine.GetAsync(content.Str("resourceUrl"))).Content.ReadAsStreamAsync()))
            {
                Assert.Contains("\"way\":\"slide\"", new StreamReader(zip.GetEntry("config.json")!.Open()).ReadToEnd());
                Assert.NotNull(zip.GetEntry("resource/1.jpg"));
            }
            // Publishing the content pushes MC_AddOrUpdate to the machine, and deleting it pushes
            // MC_Delete.
            await admin.OkAsync(Put, $"adminapi/medias/{content.Str("id")}");
            Assert.Equal(content.Str("id"), (await device.NextAsync(LocalMessageType.MC_AddOrUpdate)).Data.Str("id"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/medias/content/{content.Str("id")}")).GetBoolean());
            Assert.Equal(content.Str("id"), (await device.NextAsync(LocalMessageType.MC_Delete)).Data.Str("id"));

            var eqType = Assert.Single((await admin.GetOkAsync($"adminapi/medias/positioneqtype/{positionId}")).EnumerateArray()).Str("id");
            Assert.Equal(1, (await admin.OkAsync(Delete, $"adminapi/medias/positioneqtype/{eqType}")).GetInt32());
            Assert.True((await admin.OkAsync(Delete, $"adminapi/medias/position/{positionId}")).GetBoolean());
            // A media file that doesn't exist gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await machine.GetAsync("media/nothing.zip")).StatusCode);
        }

        [Fact]
        public async Task A19_U5_UpgradePackagesAreUploadedRegisteredAndPushed()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var em = (await AddEntranceMachineAsync(admin, "RS0")).Str("id");
            await using var device = await DeviceMqtt.ConnectAsync(this.host, em, "local", "local/" + em);
            var package = "pkg" + Unique();
            var bytes = RandomNumberGenerator.GetBytes(3000);
            // The file name is read as package, version code 12 and version name 1.2.0, which the
            // next lines check.
            var upload = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", $"{package}_12_1.2.0_5.apk" } };
            var input = await admin.OkAsync(Post, "adminapi/upgradepackages/files", upload);
            Assert.Equal((package, 12, "1.2.0"), (input.Str("packageName"), input.GetProperty("versionCode").GetInt32(), input.Str("versionName")));
            // fileMd5 is the lower-case hex MD5 of the uploaded bytes.
            Assert.Equal(Convert.ToHexStringLower(MD5.HashData(bytes)), input.Str("fileMd5"));
            using var anonymous = this.host.CreateClient();
            // Anyone can download the file; it comes back with the apk media type and the same
            // bytes.
            var download = await anonymous.GetAsync(input.Str("fileUrl"));
            Assert.Equal("application/vnd.android.package-archive", download.Content.Headers.ContentType!.MediaType);
            Assert.Equal(bytes, await download.Content.ReadAsByteArrayAsync());

            var first = await admin.OkAsync(Post, "adminapi/upgradepackages", input);
            var second = await admin.OkAsync(Post, "adminapi/upgradepackages", new { packageName = package, versionCode = 13, versionName = "1.3.0", fileMd5 = "m", fileUrl = "/u.apk" });
            // Version code 13 again, with another name, is refused with versioncde_too_small, so a
            // new version code must be greater than the existing one.
            Assert.Equal(Resx.versioncde_too_small, await admin.FailAsync(Post, "adminapi/upgradepackages", new { packageName = package, versionCode = 13, versionName = "1.3.1", fileMd5 = "m", fileUrl = "/u.apk" }));
            await admin.OkAsync(Post, "adminapi/upgradepackages", new { packageName = "q" + package, versionCode = 1, versionName = "0.1", fileMd5 = "m", fileUrl = "/q.apk" });
            var page = await admin.GetOkAsync($"adminapi/upgradepackages?pageIndex=0&pageSize=1&packageName={package}");
            // The q-prefixed package contains this package name yet is not counted, so this filter
            // doesn't match within a name.
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());

            // The EM route answers with at least 1, as machines from other tests may count too,
            // and pushes CheckUpgrade to this machine.
            Assert.True((await admin.OkAsync(Post, "adminapi/upgradepackages/EM")).GetInt32() >= 1);
            await device.NextAsync(LocalMessageType.CheckUpgrade);
            // Targeting one machine with one package pushes Upgrade_Test carrying that package's
            // id.
            Assert.True((await admin.OkAsync(Post, $"adminapi/upgradepackages/{second.Str("id")}/targets/{em}")).GetBoolean());
            Assert.Equal(second.Str("id"), (await device.NextAsync(LocalMessageType.Upgrade_Test)).Data.Str("id"));
            Assert.True((await admin.OkAsync(Delete, $"adminapi/upgradepackages/{first.Str("id")}")).GetBoolean());
            Assert.Equal(1, (await admin.GetOkAsync($"adminapi/upgradepackages?pageIndex=0&pageSize=10&packageName={package}")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A20_IndoorBackupsAndTemplatesAreListedAndDeleted()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            using var indoor = this.host.CreateClient();
            var name = "T" + Unique();
            // The indoor client uploads backups and templates without logging in.
            foreach (var room in new[] { nodes["栋1单元101室"], nodes["栋1单元102室"] })
                await indoor.PostAsync($"api/indoor/backup?roomStructId={room}", new MultipartFormDataContent { { new ByteArrayContent("bak"u8.ToArray()), "file", "a.bak" } });
            foreach (var suffix in new[] { "a", "b" })
                await indoor.PostAsync($"api/indoor/template/add?name={name}{suffix}", new MultipartFormDataContent { { new ByteArrayContent("tpl"u8.ToArray()), "file", "t.zip" } });

            var backups = await admin.GetOkAsync("adminapi/backuppackages?pageIndex=0&pageSize=1");
            // At least 2, as other tests may add backups too.
            Assert.True(backups.GetProperty("totalCount").GetInt32() >= 2);
            var backup = Assert.Single((await admin.GetOkAsync($"adminapi/backuppackages?pageIndex=0&pageSize=10&roomStructId={nodes["栋1单元101室"]}")).Items());
            var template = Assert.Single((await admin.GetOkAsync($"adminapi/templates?pageIndex=0&pageSize=10&name={name}a")).Items());
            Assert.True((await admin.OkAsync(Delete, $"adminapi/backuppackages/{backup.Str("id")}")).GetBoolean());
            Assert.True((await admin.OkAsync(Delete, $"adminapi/templates/{template.Str("id")}")).GetBoolean());
            Assert.Equal(0, (await admin.GetOkAsync($"adminapi/backuppackages?pageIndex=0&pageSize=10&roomStructId={nodes["栋1单元101室"]}")).GetProperty("totalCount").GetInt32());
            Assert.Equal(0, (await admin.GetOkAsync($"adminapi/templates?pageIndex=0&pageSize=10&name={name}a")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task A21_DeviceLogsAreListed()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var em = await AddEntranceMachineAsync(admin, nodes["栋1单元"]);
            using var machine = this.host.CreateClient();
            await machine.PostAsJsonAsync("api/entrance/system/login", new { account = em.Str("loginAccount"), password = "p" });
            var message = "报警" + Unique();
            // Two of each log kind are sent, with types 1 and 2 and the indoor alarms split over
            // rooms 101 and 102.
            for (var i = 1; i <= 2; i++)
            {
                await machine.PostAsJsonAsync("api/entrance/logs/alarm", new { alarmType = i, alarmTime = "2026-12-18 10:00:00" });
                await machine.PostAsJsonAsync("api/entrance/logs/unlock", new { houseName = "张三", unlockType = i, unlockTime = "2026-12-18 10:10:00", cardNo = "L" + i });
                await machine.PostAsJsonAsync("api/entrance/logs/intercom", new { houseName = "张三", beginTime = "2026-12-18 10:20:00", endTime = "2026-12-18 10:21:00" });
                await machine.PostAsJsonAsync("api/indoor/alarm/invoke", new { roomStructId = nodes[$"栋1单元10{i}室"], alarmType = i, alarmMessage = message });
                await machine.PostAsync("api/entrance/logs/debuglogs", new MultipartFormDataContent { { new StringContent($"2026-12-0{i}"), "logDate" }, { new ByteArrayContent("log"u8.ToArray()), "logFile", "log.txt" } });
            }

            var id = em.Str("id");
            // Each log list, filtered by this machine or by the unique alarm message, must hold
            // exactly the two entries sent.
            foreach (var (route, filter) in new[] { ("alarms", $"machineId={id}"), ("unlocks", $"machineId={id}"), ("intercoms", $"machineId={id}"), ("indooralarms", $"alarmMessage={message}"), ("debugs", $"machineId={id}") })
            {
                var page = await admin.GetOkAsync($"adminapi/logs/{route}?pageIndex=0&pageSize=1&{filter}");
                Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
                Assert.Single(page.Items());
            }
            // The unlockType filter leaves only the second unlock, whose card number is L2.
            Assert.Equal("L2", Assert.Single((await admin.GetOkAsync($"adminapi/logs/unlocks?pageIndex=0&pageSize=10&machineId={id}&unlockType=2")).Items()).Str("cardNo"));
        }

        [Fact]
        public async Task A22_DatabaseBackupsAreMadeListedAndDeleted()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var name = "b" + Unique();
            // A backup name without .db gets .db appended, as the listing and the delete below
            // show.
            Assert.True((await admin.OkAsync(Post, $"adminapi/dbbackups/{name}a")).GetBoolean());
            Assert.True((await admin.OkAsync(Post, $"adminapi/dbbackups/{name}b.db")).GetBoolean());
            var page = await admin.GetOkAsync($"adminapi/dbbackups?pageIndex=0&pageSize=1&name={name}");
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            Assert.Single(page.Items());

            Assert.True((await admin.OkAsync(Delete, $"adminapi/dbbackups/{name}a.db")).GetBoolean());
            Assert.Equal($"{name}b.db", Assert.Single((await admin.GetOkAsync($"adminapi/dbbackups?pageIndex=0&pageSize=10&name={name}")).Items()).Str("name"));
            // The Put on the deleted backup answers false.
            Assert.False((await admin.OkAsync(Put, $"adminapi/dbbackups/{name}a.db")).GetBoolean());
        }

        [Fact]
        public async Task A23_DeviceAddressesAreListedWithTheirMachines_AndDuplicatesShown()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var ip = (await AddEntranceMachineAsync(admin, nodes["栋1单元"])).Str("localIp");
            using var device = this.host.CreateClient();
            // An address record without ipAddress is refused with code 10.
            var noIp = await device.CallAsync(Post, "api/addressrecords", new { macAddress = "AA:00:00:00:00:03" });
            Assert.Equal(10, noIp.GetProperty("code").GetInt32());
            Assert.True((await device.OkAsync(Post, "api/addressrecords", new { ipAddress = ip, macAddress = "AA:00:00:00:00:01" })).GetBoolean());
            // A second MAC address on the same IP gives data false and a message naming the IP,
            // yet both records are listed below.
            var second = await device.CallAsync(Post, "api/addressrecords", new { ipAddress = ip, macAddress = "AA:00:00:00:00:02" });
            Assert.False(second.GetProperty("data").GetBoolean());
            Assert.Contains(ip, second.Str("msg"));

            var records = (await admin.GetOkAsync("adminapi/ipnets")).EnumerateArray().Where(item => item.Str("ipAddress") == ip).ToArray();
            Assert.Equal(2, records.Length);
            // Each record's position is the full name of the unit the machine sits under.
            Assert.All(records, item => Assert.EndsWith("栋1单元", item.Str("position")));
            Assert.Equal(2, (await admin.GetOkAsync("adminapi/ipnets/Duplicates")).EnumerateArray().Count(item => item.Str("ipAddress") == ip));
        }

        [Fact]
        public async Task U1_U3_EnumListsAndBroadcastDocumentationAnswerAnonymously()
        {
            using var client = this.host.CreateClient();
            var genders = await client.GetOkAsync("enumApi/GenderType");
            Assert.Equal("男", genders.EnumerateArray().Single(item => item.GetProperty("value").GetInt32() == 2).Str("text"));
            // MachineType is expected to have five entries.
            Assert.Equal(5, (await client.GetOkAsync("enumApi/MachineType")).GetArrayLength());
            Assert.Equal("THIS_IS_FROM_SERVER", await client.GetStringAsync("broadcastApi/GetServerIPAddress"));
            Assert.Equal(JsonValueKind.Object, (await client.GetFromJsonAsync<JsonElement>("broadcastApi/GetServerNetwork")).ValueKind);
        }

        [Fact]
        public async Task U2_MqttDiagnosticsShowClientsSubscriptionsAndClientIdConflicts()
        {
            using var client = this.host.CreateClient();
            var id = "u2" + Unique();
            await using (var device = await DeviceMqtt.ConnectAsync(this.host, id, "local", "local/" + id))
            {
                Assert.Equal(id, (await client.GetOkAsync($"mqttApi/{id}/ClientStatus")).Str("id"));
                Assert.Equal(id, (await client.GetOkAsync($"mqttApi/{id}/SessionStatus")).Str("id"));
                var topics = (await client.GetOkAsync($"mqttApi/{id}/Subscriptions")).GetProperty("topicFilters").EnumerateArray().Select(item => item.Str("topic"));
                // Topics are sorted because subscriptions aren't expected back in a fixed order.
                Assert.Equal(new[] { "local", $"local/{id}" }, topics.Order());
                Assert.Contains((await client.GetOkAsync("mqttApi/ClientStatus")).EnumerateArray(), item => item.Str("id") == id);
                Assert.Contains((await client.GetOkAsync("mqttApi/Subscriptions")).EnumerateArray(), item => item.Str("clientId") == id);
            }
            // A second connection with the same client id, from another loopback address after the
            // first has closed, is recorded as a conflict.
            await using var second = await DeviceMqtt.ConnectAsync(this.host, id, IPAddress.Parse("127.0.0.2"), "local", "local/" + id);
            var conflict = (await client.GetOkAsync("mqttApi/ConflictRecords")).EnumerateArray().Single(item => item.Str("clientId") == id);
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, conflict.GetProperty("ipAdddresses").EnumerateArray().Select(item => item.GetString()).Order());
            // The client status is polled until its endpoint shows the second connection's
            // address.
            Assert.True(await EventuallyAsync(async () => (await client.GetOkAsync($"mqttApi/{id}/ClientStatus")) is { ValueKind: JsonValueKind.Object } status && status.Str("endpoint").StartsWith("127.0.0.2:")));
        }
    }
}
