using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Application.LocalMqtts;
using Xunit;
using static HostApp.Tests.JsonResults;

namespace HostApp.Tests
{
    /// <summary>
    /// The device jobs D1-D21, each run the way its device runs it, on data made through the admin API.
    /// </summary>
    [Collection("host")]
    public class DeviceJobsTests
    {
        private readonly HostFixture host;

        public DeviceJobsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task D1_DevicesLogInWithJsonOrFormAndAWrongPasswordIsRefused()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = this.host.CreateClient();
            var machine = await entrance.PostAsJsonAsync("api/entrance/system/login", new { account = site.Entrance1, password = DeviceSite.Password }).DataAsync();
            Assert.Equal(site.Entrance1, machine.GetProperty("id").GetString());
            Assert.False(string.IsNullOrEmpty(machine.GetProperty("localNetwork").GetProperty("gateway").GetString()));
            await entrance.GetAsync("api/entrance/announcement/getall").DataAsync();

            using var calling = this.host.CreateClient();
            var form = new MultipartFormDataContent { { new StringContent(site.CallingAccount), "account" }, { new StringContent(DeviceSite.Password), "password" } };
            Assert.Equal(site.CallingId, (await calling.PostAsync("api/calling/system/login", form).DataAsync()).GetProperty("id").GetString());

            var wrong = await calling.PostAsync("api/entrance/system/login", Form(("account", site.Entrance1), ("password", "bad"))).ReadAsync();
            Assert.Equal(10, wrong.GetProperty("code").GetInt32());
            Assert.Equal(Resx.user_or_pwd_error, wrong.GetProperty("msg").GetString());
        }

        [Fact]
        public async Task D2_EntranceMachineEditsItsOwnRecordAndTakesADuplicateNumberOver()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var first = await site.LoginEntranceAsync(site.Entrance1);
            using var second = await site.LoginEntranceAsync(site.Entrance2);
            var number = $"{site.Number}01";
            await second.PostAsync("api/entrance/self/edit", Form(("num", number))).DataAsync();
            Assert.True((await first.PostAsync("api/entrance/self/edit", Form(("num", number), ("kernelVersion", "k1"))).DataAsync()).GetBoolean());

            var edited = await site.Admin.GetAsync($"adminapi/entrancemachines/{site.Entrance1}").DataAsync();
            Assert.Equal(number, edited.GetProperty("num").GetString());
            Assert.Equal("k1", edited.GetProperty("kernelVersion").GetString());
            Assert.Equal(site.Entrance1, edited.GetProperty("name").GetString());
            var other = await site.Admin.GetAsync($"adminapi/entrancemachines/{site.Entrance2}").DataAsync();
            Assert.Equal(JsonValueKind.Null, other.GetProperty("num").ValueKind);
        }

        [Fact]
        public async Task D3_EntranceSyncsItsHousesRoomsCardsFacesAndAnnouncements()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            foreach (var (house, card) in new[] { (site.House1, "A1"), (site.House1, "A2"), (site.House2, "B1") })
            {
                await site.Admin.PostAsJsonAsync($"adminapi/houses/{house}/Cards", new { data = $"{site.Number}{card}" }).DataAsync();
            }
            var face = await site.Admin.PostAsJsonAsync($"adminapi/houses/{site.House1}/faces", new { data = "RkFDRQ==" }).DataAsync();
            var announcement = await site.Admin.PostAsJsonAsync("adminapi/announcements", new { title = $"停水{site.Number}", textContent = "明天停水" }).DataAsync();
            (await site.Admin.PostAsJsonAsync($"adminapi/announcements/{announcement.GetProperty("id").GetString()}/entranceMachines", new[] { site.Entrance1 })).EnsureSuccessStatusCode();
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);

            var houses = await entrance.GetAsync("api/entrance/house/getpage?pageIndex=0&pageSize=10").DataAsync();
            Assert.Equal(new[] { site.House1, site.House2 }.Order(), houses.GetProperty("dataArray").Ids().Order());
            var rooms = await entrance.GetAsync("api/entrance/houseroom/getpage?pageIndex=0&pageSize=10").DataAsync();
            Assert.Equal(new[] { site.Room1Id, site.Room2Id }.Order(), rooms.GetProperty("dataArray").Ids("roomStructId").Order());
            var cards = await entrance.GetAsync("api/entrance/card/getpage?pageIndex=1&pageSize=2").DataAsync();
            Assert.Equal(3, cards.GetProperty("totalCount").GetInt32());
            Assert.Single(cards.GetProperty("dataArray").EnumerateArray());
            var faces = await entrance.GetAsync("api/entrance/face/getpage?pageIndex=0&pageSize=10").DataAsync();
            Assert.Equal("RkFDRQ==", faces.GetProperty("dataArray")[0].GetProperty("data").GetString());

            var faceId = face.GetProperty("id").GetString();
            var infos = await entrance.GetAsync("api/entrance/faces?pageIndex=0&pageSize=10").DataAsync();
            Assert.Equal(new[] { faceId }, infos.GetProperty("dataArray").Ids());
            Assert.Equal("RkFDRQ==", (await entrance.GetAsync($"api/entrance/faces/{faceId}").DataAsync()).GetProperty("data").GetString());

            var announcements = await entrance.GetAsync("api/entrance/announcement/getall").DataAsync();
            Assert.Equal($"停水{site.Number}", Assert.Single(announcements.EnumerateArray()).GetProperty("title").GetString());
            using var other = await site.LoginEntranceAsync(site.Entrance2);
            Assert.Empty((await other.GetAsync("api/entrance/announcement/getall").DataAsync()).EnumerateArray());
        }

        [Fact]
        public async Task D4_EntranceCallDirectoryListsMasterIndoorsAndCallingMachinesOnce()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            var indoors = await entrance.GetAsync("api/entrance/indoormachine/getall").DataAsync();
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor2Master }.Order(), indoors.Ids().Order());
            var callings = await entrance.GetAsync("api/entrance/callingmachine/getall").DataAsync();
            Assert.Equal(new[] { site.CallingId }, callings.Ids());
        }

        [Fact]
        public async Task D5_EntranceGetsThePositionsOfItsTypeAndTheirPublishedContents()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            await entrance.PostAsync("api/entrance/self/edit", Form(("type", $"T{site.Number}"))).DataAsync();
            var positionId = (await site.Admin.PostAsJsonAsync("adminapi/medias/position", new { name = $"顶部{site.Number}", height = 100, width = 200, x = 0, y = 0 }).DataAsync()).GetProperty("id").GetString();
            await site.Admin.PostAsync($"adminapi/medias/positioneqtype/{positionId}?name=T{site.Number}", null).DataAsync();
            for (var i = 0; i < 2; i++)
            {
                var images = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 0xff, 0xd8, (byte)i }), "files", $"{i}.jpg" }, { new StringContent(positionId!), "positionId" }, { new StringContent($"广告{i}"), "name" } };
                await site.Admin.PostAsync("adminapi/medias/content/image", images).DataAsync();
            }
            var contents = (await site.Admin.GetAsync("adminapi/medias?pageIndex=0&pageSize=1000").DataAsync()).GetProperty("dataArray").EnumerateArray()
                .Where(item => item.GetProperty("positionId").GetString() == positionId).Select(item => item.GetProperty("id").GetString()!).ToArray();
            foreach (var id in contents)
            {
                await site.Admin.PutAsync($"adminapi/medias/{id}", null).DataAsync();
            }

            Assert.Equal(new[] { positionId }, (await entrance.GetAsync("api/entrance/media/positions").DataAsync()).Ids());
            var published = await entrance.GetAsync($"api/entrance/media/contents/{positionId}").DataAsync();
            Assert.Equal(contents.Order(), published.Ids().Order());
            Assert.Equal(HttpStatusCode.OK, (await entrance.GetAsync(published[0].GetProperty("resourceUrl").GetString()!.TrimStart('/'))).StatusCode);
            using var other = await site.LoginEntranceAsync(site.Entrance2);
            Assert.Empty((await other.GetAsync("api/entrance/media/positions").DataAsync()).EnumerateArray());
        }

        [Fact]
        public async Task D6_FaceEnrolledAtTheDoorIsStoredAndPushedToTheLinkedEntranceMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await using var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Entrance2, $"local/{site.Entrance2}");
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            var faceId = (await entrance.GetAsync("api/entrance/face/faceId").DataAsync()).GetUInt32();
            Assert.NotEqual(0u, faceId);
            var form = Form(("houseId", site.House2), ("faceId", faceId.ToString()), ("data", "RkFDRQ=="), ("expiredData", "2030-01-01 00:00:00"));
            Assert.True((await entrance.PostAsync("api/entrance/face/setface", form).DataAsync()).GetBoolean());

            await mqtt.WaitAsync($"local/{site.Entrance2}", LocalMessageType.Face_AddOrUpdate, data => data.GetProperty("faceId").GetUInt32() == faceId && data.GetProperty("houseId").GetString() == site.House2);
            var faces = await entrance.GetAsync("api/entrance/face/getpage?pageIndex=0&pageSize=10").DataAsync();
            Assert.Equal("2030-01-01 00:00:00", Assert.Single(faces.GetProperty("dataArray").EnumerateArray()).GetProperty("expiredData").GetString());
        }

        [Fact]
        public async Task D7_EventLogsReachTheirDevicesAndTheApiEventChannelWithTheirImages()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await using var calling = await DeviceMqtt.ConnectAsync(this.host, site.CallingId, $"local/{site.CallingId}");
            await using var indoor = await DeviceMqtt.ConnectAsync(this.host, site.Indoor1Master, $"local/{site.Indoor1Master}");
            await using var events = await DeviceMqtt.ConnectAsync(this.host, $"events{site.Number}", "apievent/#");
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);

            var alarmId = (await entrance.PostAsync("api/entrance/logs/alarm", Form(("alarmType", "1"), ("alarmTime", "2026-12-18 10:00:00"))).DataAsync()).GetString();
            await calling.WaitAsync($"local/{site.CallingId}", LocalMessageType.Alarm_Invoke, data => data.GetProperty("id").GetString() == alarmId);
            await events.WaitAsync("apievent/AlarmLog", payload => payload.GetProperty("data").GetProperty("id").GetString() == alarmId);

            var unlock = new { houseId = site.House1, houseName = "张三", houseAddress = "101室", unlockType = 1, cardNo = "C1", unlockTime = "2026-12-18 10:01:00" };
            var unlockId = (await entrance.PostAsJsonAsync("api/entrance/logs/unlock", unlock).DataAsync()).GetString();
            await indoor.WaitAsync($"local/{site.Indoor1Master}", LocalMessageType.EM_Unlock_Invoke, data => data.GetProperty("id").GetString() == unlockId);
            await entrance.PostAsJsonAsync("api/entrance/logs/unlock", new { unlockType = 2, unlockTime = "2026-12-18 10:02:00" }).DataAsync();

            var intercom = new { houseName = "张三", houseAddress = "101室", beginTime = "2026-12-18 10:03:00", endTime = "2026-12-18 10:04:00" };
            var intercomId = (await entrance.PostAsJsonAsync("api/entrance/logs/intercom", intercom).DataAsync()).GetString();
            await events.WaitAsync("apievent/IntercomLog", payload => payload.GetProperty("data").GetProperty("id").GetString() == intercomId);

            var jpeg = new byte[] { 0xff, 0xd8, 0xff, 0xe0, 1, 2, 3, 0xff, 0xd9 };
            var image = new ByteArrayContent(jpeg) { Headers = { ContentType = new MediaTypeHeaderValue("image/jpeg") } };
            Assert.True((await entrance.PostAsync($"api/entrance/logs/updateimage?id={alarmId}&logType=AlarmLog", image).DataAsync()).GetBoolean());
            var withImage = await events.WaitAsync("apievent/AlarmLog", payload => payload.GetProperty("data").GetProperty("imageSrc").ValueKind == JsonValueKind.String);
            Assert.Equal(jpeg, await entrance.GetByteArrayAsync(withImage.GetProperty("data").GetProperty("imageSrc").GetString()!.TrimStart('/')));
        }

        [Fact]
        public async Task D8_DebugLogUploadIsStoredForTheAdminAndAMissingFileIsRefused()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            var upload = new MultipartFormDataContent { { new StringContent("2026-12-17"), "logDate" }, { new ByteArrayContent("line1\n"u8.ToArray()), "logFile", "dev.log" } };
            Assert.True((await entrance.PostAsync("api/entrance/logs/debuglogs", upload).DataAsync()).GetBoolean());

            var logs = (await site.Admin.GetAsync("adminapi/logs/debugs?pageIndex=0&pageSize=1000").DataAsync()).GetProperty("dataArray");
            var log = logs.EnumerateArray().Single(item => item.GetProperty("machineId").GetString() == site.Entrance1);
            Assert.Equal("2026-12-17 00:00:00", log.GetProperty("logDate").GetString());
            Assert.Equal("line1\n", await entrance.GetStringAsync(log.GetProperty("fileUri").GetString()!.TrimStart('/')));

            var missing = new MultipartFormDataContent { { new StringContent("2026-12-17"), "logDate" } };
            Assert.Equal(10, (await entrance.PostAsync("api/entrance/logs/debuglogs", missing).ReadAsync()).GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task D9_D15_LeaveVideoIsStoredWithoutFfmpegPushedListedAndRemoved()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var topic = $"local/{site.Indoor1Slave}";
            await using var indoor = await DeviceMqtt.ConnectAsync(this.host, site.Indoor1Slave, topic);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            var mp4 = new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', 9, 8, 7 };
            var video = new ByteArrayContent(mp4) { Headers = { ContentType = new MediaTypeHeaderValue("video/mp4") } };
            var watch = Stopwatch.StartNew();
            Assert.True((await entrance.PostAsync($"api/entrance/leavevideo/save?roomStructId={site.Room1Id}&leaveTime=2026-12-18 10:10:00", video).DataAsync()).GetBoolean());
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), watch.Elapsed.ToString());

            var pushed = await indoor.WaitAsync(topic, LocalMessageType.LeaveVideo_AddOrUpdate, data => data.GetProperty("roomStructId").GetString() == site.Room1Id);
            var id = pushed.GetProperty("data").GetProperty("id").GetString()!;
            Assert.Equal(mp4, await entrance.GetByteArrayAsync(pushed.GetProperty("data").GetProperty("videoUrl").GetString()!.TrimStart('/')));

            using var device = this.host.CreateClient();
            Assert.Equal(new[] { id }, (await device.GetAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}").DataAsync()).Ids());
            Assert.Empty((await device.GetAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}&beginTime=2026-12-18 10:10:01").DataAsync()).EnumerateArray());
            Assert.True((await device.DeleteAsync($"api/indoor/leavevideo/remove?id={id}").DataAsync()).GetBoolean());
            await indoor.WaitAsync(topic, LocalMessageType.LeaveVideo_Delete, data => data.GetProperty("id").GetString() == id);
            Assert.Empty((await device.GetAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}").DataAsync()).EnumerateArray());
        }

        [Fact]
        public async Task D10_GuardDirectoryListsItsEntranceIndoorDoorAndOtherCallingMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.PostAsJsonAsync("adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id }).DataAsync();
            var otherGuard = (await site.Admin.PostAsJsonAsync("adminapi/callingmachines", new { name = "b", loginAccount = $"{site.CallingAccount}b", loginPassword = "x", roomStructId = site.BuildingId }).DataAsync()).GetProperty("id").GetString();
            using var calling = await site.LoginCallingAsync();

            Assert.Equal(new[] { site.Entrance1, site.Entrance2 }.Order(), (await calling.GetAsync("api/calling/entrancemachine/getall").DataAsync()).Ids().Order());
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave, site.Indoor2Master }.Order(), (await calling.GetAsync("api/calling/indoormachine/getall").DataAsync()).Ids().Order());
            Assert.Equal(new[] { site.Room1Id }, (await calling.GetAsync("api/calling/roomEntranceMachines").DataAsync()).Ids("roomStructId"));
            Assert.Equal(new[] { otherGuard }, (await calling.GetAsync("api/calling/callingMachines").DataAsync()).Ids());
        }

        [Fact]
        public async Task D11_D12_IndoorAlarmReachesTheGuardsAndItsHandlingTheOthers()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var otherGuard = (await site.Admin.PostAsJsonAsync("adminapi/callingmachines", new { name = "b", loginAccount = $"{site.CallingAccount}b", loginPassword = "x", roomStructId = site.BuildingId }).DataAsync()).GetProperty("id").GetString()!;
            await using var guard = await DeviceMqtt.ConnectAsync(this.host, otherGuard, $"local/{otherGuard}");
            using var indoor = this.host.CreateClient();
            var alarm = Form(("roomStructId", site.Room1Id), ("alarmType", "1"), ("alarmMessage", "紧急"));
            Assert.True((await indoor.PostAsync("api/indoor/alarm/invoke", alarm).DataAsync()).GetBoolean());
            var invoked = await guard.WaitAsync($"local/{otherGuard}", LocalMessageType.IndoorAlarm_Invoke, data => data.GetProperty("roomStructId").GetString() == site.Room1Id);
            var alarmId = invoked.GetProperty("data").GetProperty("id").GetString();

            using var calling = await site.LoginCallingAsync();
            var handle = new { machineId = site.CallingId, alarmLogId = alarmId, handler = "保安甲" };
            Assert.True((await calling.PostAsJsonAsync("api/calling/entrancemachine/handlealarm", handle).DataAsync()).GetBoolean());
            await guard.WaitAsync($"local/{otherGuard}", LocalMessageType.IndoorAlarm_Handled, data => data.GetProperty("handler").GetString() == "保安甲");
            Assert.False((await calling.PostAsJsonAsync("api/calling/entrancemachine/handlealarm", handle with { alarmLogId = "none" }).DataAsync()).GetBoolean());
        }

        [Fact]
        public async Task D13_IndoorMachineIsProvisionedReportsItsVersionAndBecomesMaster()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.PostAsJsonAsync("adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = false }).DataAsync();
            using var indoor = this.host.CreateClient();
            var fullName = Uri.EscapeDataString($"{site.Number}栋101室");
            var master = await indoor.GetAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=true&num=M").DataAsync();
            Assert.Equal(site.Indoor1Master, master.GetProperty("id").GetString());
            Assert.Equal(JsonValueKind.Object, master.GetProperty("localNetwork").ValueKind);
            var first = (await indoor.GetAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S1").DataAsync()).GetProperty("id").GetString();
            var second = (await indoor.GetAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S2").DataAsync()).GetProperty("id").GetString();
            Assert.NotEqual(first, second);
            Assert.Equal(first, (await indoor.GetAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S1").DataAsync()).GetProperty("id").GetString());

            var route = $"api/indoor/indoormachine/{site.Indoor1Master}/version";
            var reported = await indoor.PutAsJsonAsync(route, new { kernelVersion = "k1", softwareVersion = "s1", macAddress = "AA:01" }).ReadAsync();
            Assert.True(reported.GetProperty("data").GetBoolean());
            var moved = await indoor.PutAsJsonAsync(route, new { kernelVersion = "k1", softwareVersion = "s2", macAddress = "AA:02" }).ReadAsync();
            Assert.Contains("AA:01", moved.GetProperty("msg").GetString());
            var record = await site.Admin.GetAsync($"adminapi/indoormachines/{site.Indoor1Master}").DataAsync();
            Assert.Equal(("s2", "AA:02"), (record.GetProperty("softwareVersion").GetString(), record.GetProperty("macAddress").GetString()));

            await indoor.PostAsync($"api/indoor/indoormachine/master?id={first}", null).DataAsync();
            Assert.True((await site.Admin.GetAsync($"adminapi/indoormachines/{first}").DataAsync()).GetProperty("isMaster").GetBoolean());
            Assert.False((await site.Admin.GetAsync($"adminapi/indoormachines/{site.Indoor1Master}").DataAsync()).GetProperty("isMaster").GetBoolean());
        }

        [Fact]
        public async Task D14_IndoorGetsItsDirectoryHouseholdsAndAnnouncements()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.PostAsJsonAsync("adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id }).DataAsync();
            var announcement = await site.Admin.PostAsJsonAsync("adminapi/announcements", new { title = $"停电{site.Number}", textContent = "后天停电" }).DataAsync();
            (await site.Admin.PostAsJsonAsync($"adminapi/announcements/{announcement.GetProperty("id").GetString()}/indoorMachines", new[] { site.BuildingId })).EnsureSuccessStatusCode();
            using var indoor = this.host.CreateClient();
            var query = $"getall?roomStructId={site.Room1Id}";

            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave }.Order(), (await indoor.GetAsync($"api/indoor/indoormachine/{query}").DataAsync()).Ids().Order());
            Assert.Equal(new[] { site.Entrance1, site.Entrance2 }.Order(), (await indoor.GetAsync($"api/indoor/entrancemachine/{query}").DataAsync()).Ids().Order());
            Assert.Equal(new[] { site.CallingId }, (await indoor.GetAsync($"api/indoor/callingmachine/{query}").DataAsync()).Ids());
            Assert.Single((await indoor.GetAsync($"api/indoor/roomentrancemachine/{query}").DataAsync()).EnumerateArray());
            Assert.Equal(new[] { site.House1 }, (await indoor.GetAsync($"api/indoor/house/{query}").DataAsync()).Ids());
            var announcements = await indoor.GetAsync($"api/indoor/announcement/{query}").DataAsync();
            Assert.Equal($"停电{site.Number}", Assert.Single(announcements.EnumerateArray()).GetProperty("title").GetString());
        }

        [Fact]
        public async Task D16_D17_IndoorBackupAndTemplatesAreUploadedAndAMissingFileIsRefused()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var indoor = this.host.CreateClient();
            var backup = new MultipartFormDataContent { { new ByteArrayContent("settings"u8.ToArray()), "file", "settings.cfg" } };
            Assert.True((await indoor.PostAsync($"api/indoor/backup?roomStructId={site.Room1Id}", backup).DataAsync()).GetBoolean());
            var stored = await indoor.GetAsync($"api/indoor/backup?roomStructId={site.Room1Id}").DataAsync();
            Assert.Equal("settings", await indoor.GetStringAsync(stored.GetProperty("fileUri").GetString()!.TrimStart('/')));

            foreach (var name in new[] { $"春节{site.Number}", $"国庆{site.Number}" })
            {
                var template = new MultipartFormDataContent { { new ByteArrayContent("zip"u8.ToArray()), "_file_", "t.zip" } };
                await indoor.PostAsync($"api/indoor/template/add?name={name}", template).DataAsync();
            }
            var templates = await indoor.GetAsync("api/indoor/template/getall").DataAsync();
            Assert.Equal(2, templates.EnumerateArray().Count(item => item.GetProperty("name").GetString()!.EndsWith(site.Number.ToString())));

            foreach (var route in new[] { $"api/indoor/backup?roomStructId={site.Room1Id}", "api/indoor/template/add?name=x" })
            {
                var empty = await indoor.PostAsync(route, new MultipartFormDataContent { { new StringContent("1"), "x" } }).ReadAsync();
                Assert.Equal((10, Resx.file_is_required), (empty.GetProperty("code").GetInt32(), empty.GetProperty("msg").GetString()));
            }
        }

        [Fact]
        public async Task D18_UnlockPasswordIsSetForTheRoomOfTheCallingIndoorMachine()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var indoor = this.host.CreateClient();
            var unknown = await indoor.PostAsync("api/UnlockPassword/SetUnlockPassword?password=1234", null).ReadAsync();
            Assert.Equal(10, unknown.GetProperty("code").GetInt32());

            await site.Admin.PostAsJsonAsync("adminapi/indoormachines", new { roomStructId = site.Room2Id, isMaster = false, localIp = "127.0.0.1" }).DataAsync();
            await using var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Indoor2Master, "local");
            Assert.True((await indoor.PostAsync("api/UnlockPassword/SetUnlockPassword?password=1234", null).DataAsync()).GetBoolean());
            await mqtt.WaitAsync("local", LocalMessageType.RoomStruct_AddOrUpdate, data => data.GetProperty("id").GetString() == site.Room2Id && data.GetProperty("unlockPassword").ValueKind == JsonValueKind.String);
        }

        [Fact]
        public async Task D19_MultiChannelAlarmBoxGetsItsSettingsAndChannels()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var channels = new[] { new { alarmIndex = 0, channelIndex = 0, room = 1, alarmType = 1 }, new { alarmIndex = 0, channelIndex = 1, room = 2, alarmType = 1 } };
            await site.Admin.PostAsJsonAsync("adminapi/multichannelalarms", new { roomStructId = site.BuildingId, multiChannelAlarmCount = 1, channelsPerAlarm = 4, channelRooms = channels }).DataAsync();
            var box = (await site.Admin.GetAsync("adminapi/multichannelalarms?pageIndex=0&pageSize=1000").DataAsync()).GetProperty("dataArray").EnumerateArray()
                .Single(item => item.GetProperty("roomStructId").GetString() == site.BuildingId);
            var id = box.GetProperty("id").GetString();
            await site.Admin.PutAsJsonAsync($"adminapi/multichannelalarms/{id}", new { name = "box", num = $"MA{site.Number}", localIp = box.GetProperty("localIp").GetString() }).DataAsync();

            using var device = this.host.CreateClient();
            var settings = await device.GetAsync($"api/indoor/multichannelalarms/MA{site.Number}").DataAsync();
            Assert.Equal(id, settings.GetProperty("id").GetString());
            Assert.Equal(JsonValueKind.Object, settings.GetProperty("localNetwork").ValueKind);
            var rooms = (await device.GetAsync($"api/indoor/multichannelalarms/{id}/channles").DataAsync()).Ids("roomStructId");
            Assert.Equal(new[] { site.Room1Id, site.Room2Id }.Order(), rooms.Order());
        }

        [Fact]
        public async Task D20_HouseholdDoorMachineGetsItsRoomsDoorAndIndoorMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.PostAsJsonAsync("adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id }).DataAsync();
            using var device = this.host.CreateClient();
            var doors = await device.GetAsync($"api/roomentrance/roomentrancemachine/getall?roomStructId={site.Room1Id}").DataAsync();
            Assert.Equal(JsonValueKind.Object, Assert.Single(doors.EnumerateArray()).GetProperty("localNetwork").ValueKind);
            var indoors = await device.GetAsync($"api/roomentrance/indoormachine/getall?roomStructId={site.Room1Id}").DataAsync();
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave }.Order(), indoors.Ids().Order());
        }

        [Fact]
        public async Task D21_CommonDeviceServicesAnswer()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var device = this.host.CreateClient();
            Assert.Equal("ok", (await device.GetAsync("api/health").DataAsync()).GetString());

            var ip = $"10.0.{site.Number}.1";
            Assert.True((await device.PostAsJsonAsync("api/addressrecords", new { ipAddress = ip, macAddress = "AA:01" }).DataAsync()).GetBoolean());
            var taken = await device.PostAsJsonAsync("api/addressrecords", new { ipAddress = ip, macAddress = "AA:02" }).ReadAsync();
            Assert.False(taken.GetProperty("data").GetBoolean());
            Assert.Contains(ip, taken.GetProperty("msg").GetString());

            var rooms = await device.GetAsync($"api/roomstruct/getchildren?parentId={site.BuildingId}").DataAsync();
            Assert.Equal(new[] { $"{site.Number}栋101室", $"{site.Number}栋102室" }, rooms.Ids("fullName"));
            Assert.Contains(site.Room2Id, (await device.GetAsync("api/roomstruct/getallchildren").DataAsync()).Ids());

            foreach (var version in new[] { 3, 4 })
            {
                var file = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { (byte)version }), "file", $"com.t{site.Number}_{version}_1.0.{version}_1.apk" } };
                var package = await site.Admin.PostAsync("adminapi/upgradepackages/files", file).DataAsync();
                var input = JsonSerializer.Deserialize<Dictionary<string, object>>(package.GetRawText())!;
                input["effectTime"] = "2026-01-01 00:00:00";
                await site.Admin.PostAsJsonAsync("adminapi/upgradepackages", input).DataAsync();
            }
            var last = await device.GetAsync($"api/upgradepackage/last?packageName=com.t{site.Number}").DataAsync();
            Assert.Equal(4, last.GetProperty("versionCode").GetInt32());
            Assert.Equal(new byte[] { 4 }, await device.GetByteArrayAsync(last.GetProperty("fileUrl").GetString()!.TrimStart('/')));

            var community = await device.GetAsync("api/Communities").DataAsync();
            Assert.False(community.GetProperty("useRemoteIntercom").GetBoolean());
            Assert.Equal(this.host.BaseAddress.ToString(), community.GetProperty("remotePlatformUrl").GetString());
        }
    }
}
