/*
 * Checks the rules behind the admin jobs against the running host that the "host" collection
 * shares: room structure renames and deletes with their MQTT pushes, uniqueness of card numbers,
 * identity numbers and telephones, device address allocation from the LAN plan, upgrade package
 * file naming, and database backup and restore. Each test makes its own building with
 * CreateBuildingAsync and its own values with Unique, so tests on the shared host do not meet each
 * other's data. The address test changes the shared system config and puts it back in a finally
 * block. The restore test starts a host of its own because a restore restarts the host process.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using Application;
using Application.LocalMqtts;
using Xunit;
using static HostApp.Tests.Api;

namespace HostApp.Tests
{
    /// <summary>
    /// The rules the admin jobs rest on, through the started host.
    /// </summary>
    [Collection("host")]
    public class AdminRulesTests
    {
        private static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;
        private readonly HostFixture host;

        public AdminRulesTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Asks for a page of size 1 because only the totalCount field is read; the single item
        /// returned is ignored.
        /// </summary>
        private static async Task<int> TotalAsync(HttpClient admin, string uri)
        {
            return (await admin.GetOkAsync(uri)).GetProperty("totalCount").GetInt32();
        }

        [Fact]
        public async Task RoomStructure_ARenameIsPushedWithTheNewFullNames_ADeleteTakesTheSubtree_AndABatchNeedsThreeLevels()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            var deviceId = "rs" + Unique();
            // The device subscribes to the shared "local" topic and to its own topic; the room
            // structure pushes below are expected on "local".
            await using var device = await DeviceMqtt.ConnectAsync(this.host, deviceId, "local", "local/" + deviceId);
            var building = Unique() + "栋";

            // Renaming the building changes the full name of every node below it, so one
            // AddOrUpdate push is expected per node: the building, its unit and both rooms, four
            // in all.
            await admin.OkAsync(Put, $"adminapi/roomstructs/{nodes["栋"]}", new { name = building });
            var pushed = new List<(string Topic, JsonElement Data)>();
            for (var i = 0; i < 4; i++)
                pushed.Add(await device.NextAsync(LocalMessageType.RoomStruct_AddOrUpdate));
            Assert.All(pushed, item => Assert.Equal("local", item.Topic));
            // Push order is not relied on, so both sides are sorted; each child's full name is
            // rebuilt from the new building name.
            Assert.Equal(new[] { building, building + "1单元", building + "1单元101室", building + "1单元102室" }, pushed.Select(item => item.Data.Str("fullName")).Order());

            // Deleting the unit also removes both of its rooms, so three Delete pushes follow, one
            // per removed id.
            Assert.True((await admin.OkAsync(Delete, $"adminapi/roomstructs/{nodes["栋1单元"]}")).GetBoolean());
            var deleted = new List<string>();
            for (var i = 0; i < 3; i++)
                deleted.Add((await device.NextAsync(LocalMessageType.RoomStruct_Delete)).Data.Str("id"));
            Assert.Equal(new[] { nodes["栋1单元"], nodes["栋1单元101室"], nodes["栋1单元102室"] }.Order(), deleted.Order());
            // The tree is read as raw JSON text: the building id is still present and the deleted
            // room id is gone.
            var tree = (await admin.GetOkAsync("adminapi/roomstructs/Trees?isIncludeRoom=true")).ToString();
            Assert.Contains(nodes["栋"], tree);
            Assert.DoesNotContain(nodes["栋1单元101室"], tree);

            // A batch with only two levels is refused with the default failure code 10.
            await admin.FailAsync(Post, "adminapi/roomstructs/Batch", new[] { new { name = "栋", start = 1, end = 1 }, new { name = "室", start = 1, end = 1 } });
        }

        [Fact]
        public async Task Cards_NumbersAreUniqueAcrossHousesAndRoomBatches_AndADeleteFreesTheNumber()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var nodes = await admin.CreateBuildingAsync();
            // The card first goes to a plain house, so the batch for room 101 below clashes with a
            // number that is held outside that room.
            var house = (await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, name = "甲" })).Str("id");
            var number = "R" + Unique();
            var card = await admin.OkAsync(Post, $"adminapi/houses/{house}/Cards", new { data = number });
            // Counted before the failing batches so that the count after them shows they left no
            // house behind.
            var houses = await TotalAsync(admin, "adminapi/houses?pageIndex=0&pageSize=1");

            // One new number plus the taken one: the whole batch fails on the taken number.
            Assert.Equal(Resx.duplicate_card_number, await admin.FailAsync(Post, $"adminapi/cards/batchInit?roomId={nodes["栋1单元101室"]}", new[] { number + "x", number }));
            // The same new number twice in one batch is caught as a duplicate value, and the
            // message starts with that text followed by a colon.
            Assert.StartsWith(Resx.duplicate_value + ":", await admin.FailAsync(Post, $"adminapi/cards/batchInit?roomId={nodes["栋1单元101室"]}", new[] { number + "x", number + "x" }));
            // The number padded with spaces still counts as the taken one.
            Assert.Equal(Resx.duplicate_card_number, await admin.FailAsync(Post, $"adminapi/cards/batchInit?roomId={nodes["栋1单元101室"]}", new[] { $" {number} " }));
            Assert.Equal(houses, await TotalAsync(admin, "adminapi/houses?pageIndex=0&pageSize=1"));
            Assert.Equal(1, await TotalAsync(admin, $"adminapi/cards?pageIndex=0&pageSize=1&data={number}"));

            // Once the card is deleted its number is free, and another house can take it; the
            // houseId of the new card shows where it went.
            await admin.OkAsync(Delete, $"adminapi/houses/{house}/Cards/{card.Str("id")}");
            var other = (await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, name = "乙" })).Str("id");
            Assert.Equal(other, (await admin.OkAsync(Post, $"adminapi/houses/{other}/Cards", new { data = number })).Str("houseId"));
        }

        [Fact]
        public async Task Houses_AnIdNumberIsUniquePerHouseAndIdentityType_AndATelephonePerHouse()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // The unique suffixes keep this identity number and telephone apart from other tests'
            // houses.
            var idNumber = "110101199001" + Unique();
            var phone = "135" + Unique();
            var first = (await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, identityType = 10, citizenshipNumber = idNumber, name = "甲", telephone = phone })).Str("id");

            // Same houseType and identityType as the first house, so the identity number is
            // refused.
            Assert.Equal(Resx.identity_card_repeat, await admin.FailAsync(Post, "adminapi/houses", new { houseType = 0, identityType = 10, citizenshipNumber = idNumber, name = "乙" }));
            // Changing only houseType here, or only identityType on the next call, makes the same
            // identity number acceptable, so uniqueness holds per pair.
            await admin.OkAsync(Post, "adminapi/houses", new { houseType = 1, identityType = 10, citizenshipNumber = idNumber, name = "保安" });
            await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, identityType = 14, citizenshipNumber = idNumber, name = "护照" });
            // Saving the first house with its own identity number and telephone does not count as
            // a clash with itself.
            Assert.True((await admin.OkAsync(Put, $"adminapi/houses/{first}", new { houseType = 0, identityType = 10, citizenshipNumber = idNumber, name = "甲改", telephone = phone })).GetBoolean());

            var second = (await admin.OkAsync(Post, "adminapi/houses", new { houseType = 0, name = "丙", telephone = phone + "2" })).Str("id");
            // Taking the first house's telephone fails on update as well as on create.
            Assert.Equal(Resx.duplicate_telephone, await admin.FailAsync(Put, $"adminapi/houses/{second}", new { houseType = 0, name = "丙", telephone = phone }));
            Assert.Equal(Resx.identity_card_repeat, await admin.FailAsync(Put, $"adminapi/houses/{second}", new { houseType = 0, identityType = 10, citizenshipNumber = idNumber, name = "丙" }));
        }

        [Fact]
        public async Task DeviceAddresses_ComeFromTheLanPlanInOrder_AreGivenBackByDeleteChangeAndFailedAdd_AndRunOutAtTheNetworksEnd()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // A random second octet keeps this plan's network apart from other runs; the host
            // numbers below are the last octet in it.
            var net = $"10.{Random.Shared.Next(100, 200)}.0.";
            // Allocation starts at host 10 and skips 11 and 12, so the expected order of addresses
            // is 10, 13, 14 and so on.
            var plan = new { name = "小区", address = "地址", tel = "1", faceScheme = 1, startIP = net + "10", skipIPRanges = $"{net}11-{net}12", subnetMask = "255.255.255.0", gateway = net + "1", dns = net + "1", logsRetainDays = 30, upgradePackageProtectDays = 2 };
            await admin.OkAsync(Put, "adminapi/sysconfigs", plan);
            var nodes = await admin.CreateBuildingAsync();
            async Task<string> IpInUnitAsync(string list) => (await admin.GetOkAsync($"adminapi/{list}?pageIndex=0&pageSize=1&roomStructId={nodes["栋1单元"]}")).Items()[0].Str("localIp");

            var em = await admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋1单元"], name = "门", loginAccount = "ip" + Unique(), loginPassword = "p" });
            Assert.Equal(net + "10", em.Str("localIp"));
            var cm = await admin.OkAsync(Post, "adminapi/callingmachines", new { roomStructId = nodes["栋1单元"], name = "中心", loginAccount = "ip" + Unique(), loginPassword = "p" });
            // Hosts 11 and 12 fall in the skip range, so the next free host is 13.
            Assert.Equal(net + "13", cm.Str("localIp"));
            // Reusing an existing id fails, and the address that this failed add took is given
            // back: the next device gets 14, not 15.
            Assert.Equal(Resx.duplicate_id, await admin.FailAsync(Post, $"adminapi/entrancemachines?id={em.Str("id")}", new { roomStructId = nodes["栋1单元"], name = "重", loginAccount = "ip" + Unique(), loginPassword = "p" }));
            await admin.OkAsync(Post, "adminapi/roomentrancemachines", new { roomStructId = nodes["栋1单元"], name = "户门" });
            Assert.Equal(net + "14", await IpInUnitAsync("roomentrancemachines"));

            // Deleting the entrance machine frees 10, and moving the calling machine to 15 frees
            // 13 and takes 15.
            await admin.OkAsync(Delete, $"adminapi/entrancemachines/{em.Str("id")}");
            await admin.OkAsync(Put, $"adminapi/callingmachines/{cm.Str("id")}", new { name = "中心", loginAccount = cm.Str("loginAccount"), loginPassword = "p", localIp = net + "15" });
            // Three alarm boxes need three addresses; with 14 and 15 taken, the free ones in order
            // are 10, 13 and 16.
            await admin.OkAsync(Post, "adminapi/multichannelalarms", new { roomStructId = nodes["栋1单元"], multiChannelAlarmCount = 3, channelsPerAlarm = 4, channelRooms = Array.Empty<object>() });
            var alarms = (await admin.GetOkAsync($"adminapi/multichannelalarms?pageIndex=0&pageSize=10&roomStructId={nodes["栋1单元"]}")).Items();
            Assert.Equal(new[] { net + "10", net + "13", net + "16" }, alarms.Select(item => item.Str("localIp")).Order());

            // Freeing 13 again makes it the lowest free address, so the next entrance machine gets
            // it.
            await admin.OkAsync(Delete, $"adminapi/multichannelalarms/{alarms.Single(item => item.Str("localIp") == net + "13").Str("id")}");
            Assert.Equal(net + "13", (await admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋1单元"], name = "门", loginAccount = "ip" + Unique(), loginPassword = "p" })).Str("localIp"));

            // Starting at host 254 leaves a single address before the end of the network for this
            // mask.
            await admin.OkAsync(Put, "adminapi/sysconfigs", plan with { startIP = net + "254" });
            try
            {
                Assert.Equal(net + "254", (await admin.OkAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋1单元"], name = "门", loginAccount = "ip" + Unique(), loginPassword = "p" })).Str("localIp"));
                // The next add has no address left and fails with the host's literal message for
                // that case.
                Assert.Equal("网段内已没有可分配的IP", await admin.FailAsync(Post, "adminapi/entrancemachines", new { roomStructId = nodes["栋1单元"], name = "门", loginAccount = "ip" + Unique(), loginPassword = "p" }));
            }
            finally
            {
                // Every test on this host shares the system config, so the original plan is put
                // back even when an assertion above fails.
                await admin.OkAsync(Put, "adminapi/sysconfigs", plan);
            }
        }

        [Fact]
        public async Task UpgradePackageFiles_ANameWithoutVersionsIsNotRead()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // A file name that has no version parts: the file is still stored, but no package name
            // is read from it.
            var plain = await admin.OkAsync(Post, "adminapi/upgradepackages/files", new MultipartFormDataContent { { new ByteArrayContent(new byte[10]), "file", "plain.apk" } });
            Assert.Equal(JsonValueKind.Null, plain.GetProperty("packageName").ValueKind);
            Assert.EndsWith(".apk", plain.Str("fileUrl"));
        }

        [Fact]
        public async Task DatabaseRestore_BringsBackTheBackedUpData_AndTheHostRestartsOnItsPorts()
        {
            // A host of its own rather than the shared fixture, because the restore restarts the
            // host process.
            using var host = new HostFixture();
            // The id of the single process that runs from this host's folder before the restore.
            var started = HostProcesses(host.Folder).Single().Id;
            try
            {
                using (var admin = await host.CreateAdminClientAsync())
                {
                    await admin.OkAsync(Post, "adminapi/announcements", new { title = "备份前", textContent = "x" });
                    // Backs up into snap; the second announcement is written after this point, so
                    // the restore must remove it.
                    Assert.True((await admin.OkAsync(Post, "adminapi/dbbackups/snap")).GetBoolean());
                    await admin.OkAsync(Post, "adminapi/announcements", new { title = "备份后", textContent = "x" });
                    // PUT on snap.db restores the backup taken above.
                    Assert.True((await admin.OkAsync(Put, "adminapi/dbbackups/snap.db")).GetBoolean());
                }

                // the restarted host ends the one that restored
                Assert.True(await EventuallyAsync(() => Task.FromResult(!HostProcesses(host.Folder).Select(item => item.Id).DefaultIfEmpty(started).Contains(started)), 20));
                string[]? titles = null;
                // The new host may not be listening yet, so connection failures are swallowed and
                // the call is retried for up to 30 seconds until exactly one title comes back.
                await EventuallyAsync(async () =>
                {
                    try
                    {
                        using var again = await host.CreateAdminClientAsync();
                        titles = (await again.GetOkAsync("adminapi/announcements?pageIndex=0&pageSize=10")).Items().Select(item => item.Str("title")).ToArray();
                    }
                    catch (HttpRequestException)
                    {
                    }
                    return titles?.Length == 1;
                }, 30);
                // Only the announcement made before the backup survives the restore.
                Assert.Equal(new[] { "备份前" }, titles);
                Assert.NotEqual(started, Assert.Single(HostProcesses(host.Folder)).Id);
            }
            finally
            {
                // Kills any host still running from this folder, old or new, whatever the outcome.
                foreach (var process in HostProcesses(host.Folder))
                    process.Kill();
            }
        }

        /// <summary>
        /// Finds host processes started from the given folder by matching the name and the
        /// executable path; reading MainModule can throw for a process that has exited or cannot be
        /// inspected, and such processes are skipped.
        /// </summary>
        private static Process[] HostProcesses(string folder)
        {
            return Process.GetProcessesByName("HostApp").Where(item =>
            {
                try
                {
                    return item.MainModule?.FileName == Path.Combine(folder, "HostApp");
                }
                catch (Exception)
                {
                    return false;
                }
            }).ToArray();
        }
    }
}
