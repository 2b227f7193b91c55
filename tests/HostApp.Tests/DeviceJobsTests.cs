/*
 * Runs each device job against the shared host the way its device calls it. Data is set up through
 * a DeviceSite's admin client. Device calls go through a logged-in entrance or calling client, or
 * through a plain client for the indoor, door and alarm box routes. Results are read back through
 * the admin API, through device listings, or as MQTT pushes caught by DeviceMqtt clients on a
 * machine's topic or the API event channel. Device results keep their text in "msg", so failing
 * device calls are read with CallAsync rather than FailAsync, which reads "message". Each test
 * builds its own site.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Application.LocalMqtts;
using Xunit;
using static HostApp.Tests.Api;

namespace HostApp.Tests
{
    /// <summary>
    /// The device jobs D1-D21, each run the way its device runs it, on data made through the admin API.
    /// </summary>
    [Collection("host")]
    public class DeviceJobsTests
    {
        private static readonly HttpMethod Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;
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
            // Entrance login with a JSON body; the returned machine carries its id and the network
            // settings it should use.
            var machine = await entrance.OkAsync(Post, "api/entrance/system/login", new { account = site.Entrance1, password = DeviceSite.Password });
            Assert.Equal(site.Entrance1, machine.GetProperty("id").GetString());
            Assert.False(string.IsNullOrEmpty(machine.GetProperty("localNetwork").GetProperty("gateway").GetString()));
            // The same client then calls another entrance route successfully after the login.
            await entrance.GetOkAsync("api/entrance/announcement/getall");

            using var calling = this.host.CreateClient();
            // The calling machine logs in with a multipart form instead of JSON.
            var form = new MultipartFormDataContent { { new StringContent(site.CallingAccount), "account" }, { new StringContent(DeviceSite.Password), "password" } };
            Assert.Equal(site.CallingId, (await calling.OkAsync(Post, "api/calling/system/login", form)).GetProperty("id").GetString());

            // A URL-encoded form with a wrong password, read with CallAsync because the device
            // result holds its text in msg.
            var wrong = await calling.CallAsync(Post, "api/entrance/system/login", Form(("account", site.Entrance1), ("password", "bad")));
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
            // Entrance2 takes the number first.
            await second.OkAsync(Post, "api/entrance/self/edit", Form(("num", number)));
            // Entrance1 then claims the same number and still succeeds; the fields it sends are
            // applied and the number moves to it.
            Assert.True((await first.OkAsync(Post, "api/entrance/self/edit", Form(("num", number), ("kernelVersion", "k1")))).GetBoolean());

            var edited = await site.Admin.GetOkAsync($"adminapi/entrancemachines/{site.Entrance1}");
            Assert.Equal(number, edited.GetProperty("num").GetString());
            Assert.Equal("k1", edited.GetProperty("kernelVersion").GetString());
            // The name is not in the form and stays as it was.
            Assert.Equal(site.Entrance1, edited.GetProperty("name").GetString());
            var other = await site.Admin.GetOkAsync($"adminapi/entrancemachines/{site.Entrance2}");
            // The previous holder loses the number, which comes back as JSON null.
            Assert.Equal(JsonValueKind.Null, other.GetProperty("num").ValueKind);

            // Later edits that leave num out change only what they send: Entrance2's code becomes
            // c2, and Entrance1's kernel version edit does not touch it.
            await second.OkAsync(Post, "api/entrance/self/edit", Form(("code", "c2")));
            await first.OkAsync(Post, "api/entrance/self/edit", Form(("kernelVersion", "k2")));
            Assert.Equal("c2", (await site.Admin.GetOkAsync($"adminapi/entrancemachines/{site.Entrance2}")).Str("code"));
        }

        [Fact]
        public async Task D3_EntranceSyncsItsHousesRoomsCardsFacesAndAnnouncements()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            // Three cards, two on House1 and one on House2, each prefixed with the site number so
            // they are unique across tests.
            foreach (var (house, card) in new[] { (site.House1, "A1"), (site.House1, "A2"), (site.House2, "B1") })
            {
                await site.Admin.OkAsync(Post, $"adminapi/houses/{house}/Cards", new { data = $"{site.Number}{card}" });
            }
            // The face data is an opaque string that is later checked to come back unchanged.
            var face = await site.Admin.OkAsync(Post, $"adminapi/houses/{site.House1}/faces", new { data = "RkFDRQ==" });
            // The announcement is then assigned to Entrance1 alone, and only the HTTP status of
            // that assignment is checked.
            var announcement = await site.Admin.OkAsync(Post, "adminapi/announcements", new { title = $"停水{site.Number}", textContent = "明天停水" });
            (await site.Admin.PostAsJsonAsync($"adminapi/announcements/{announcement.GetProperty("id").GetString()}/entranceMachines", new[] { site.Entrance1 })).EnsureSuccessStatusCode();
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);

            var houses = await entrance.GetOkAsync("api/entrance/house/getpage?pageIndex=0&pageSize=10");
            // The entrance sees both houses of the site; sorting makes the comparison independent
            // of listing order.
            Assert.Equal(new[] { site.House1, site.House2 }.Order(), houses.GetProperty("dataArray").Ids().Order());
            var rooms = await entrance.GetOkAsync("api/entrance/houseroom/getpage?pageIndex=0&pageSize=10");
            Assert.Equal(new[] { site.Room1Id, site.Room2Id }.Order(), rooms.GetProperty("dataArray").Ids("roomStructId").Order());
            // Page indexes start at 0, so page 1 of size 2 over three cards is the second page and
            // holds the one remaining card.
            var cards = await entrance.GetOkAsync("api/entrance/card/getpage?pageIndex=1&pageSize=2");
            // The page object must have exactly these four fields, in this order.
            Assert.Equal(new[] { "pageIndex", "pageSize", "totalCount", "dataArray" }, cards.EnumerateObject().Select(item => item.Name));
            Assert.Equal((1, 2, 3), (cards.GetProperty("pageIndex").GetInt32(), cards.GetProperty("pageSize").GetInt32(), cards.GetProperty("totalCount").GetInt32()));
            Assert.Single(cards.GetProperty("dataArray").EnumerateArray());
            var faces = await entrance.GetOkAsync("api/entrance/face/getpage?pageIndex=0&pageSize=10");
            Assert.Equal("RkFDRQ==", faces.GetProperty("dataArray")[0].GetProperty("data").GetString());

            var faceId = face.GetProperty("id").GetString();
            // The faces listing and its detail route return the same face by id.
            var infos = await entrance.GetOkAsync("api/entrance/faces?pageIndex=0&pageSize=10");
            Assert.Equal(new[] { faceId }, infos.GetProperty("dataArray").Ids());
            Assert.Equal("RkFDRQ==", (await entrance.GetOkAsync($"api/entrance/faces/{faceId}")).GetProperty("data").GetString());

            var announcements = await entrance.GetOkAsync("api/entrance/announcement/getall");
            Assert.Equal($"停水{site.Number}", Assert.Single(announcements.EnumerateArray()).GetProperty("title").GetString());
            using var other = await site.LoginEntranceAsync(site.Entrance2);
            // Entrance2 was not given the announcement, so its list is empty.
            Assert.Empty((await other.GetOkAsync("api/entrance/announcement/getall")).EnumerateArray());
        }

        [Fact]
        public async Task D4_EntranceCallDirectoryListsMasterIndoorsAndCallingMachinesOnce()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            // Only the master indoor machines are listed, one per room; the slave in room 101 is
            // left out.
            var indoors = await entrance.GetOkAsync("api/entrance/indoormachine/getall");
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor2Master }.Order(), indoors.Ids().Order());
            var callings = await entrance.GetOkAsync("api/entrance/callingmachine/getall");
            Assert.Equal(new[] { site.CallingId }, callings.Ids());
        }

        [Fact]
        public async Task D5_EntranceGetsThePositionsOfItsTypeAndTheirPublishedContents()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            // Giving the entrance a type unique to this site ties it to the position linked below.
            await entrance.OkAsync(Post, "api/entrance/self/edit", Form(("type", $"T{site.Number}")));
            var positionId = (await site.Admin.OkAsync(Post, "adminapi/medias/position", new { name = $"顶部{site.Number}", height = 100, width = 200, x = 0, y = 0 })).GetProperty("id").GetString();
            // Links the position to the device type, named in the query string.
            await site.Admin.OkAsync(Post, $"adminapi/medias/positioneqtype/{positionId}?name=T{site.Number}");
            for (var i = 0; i < 2; i++)
            {
                // Two image uploads with distinct content for the same position.
                var images = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 0xff, 0xd8, (byte)i }), "files", $"{i}.jpg" }, { new StringContent(positionId!), "positionId" }, { new StringContent($"广告{i}"), "name" } };
                await site.Admin.OkAsync(Post, "adminapi/medias/content/image", images);
            }
            // The large page size lets one page hold the media list, and the position id picks out
            // this test's two contents.
            var contents = (await site.Admin.GetOkAsync("adminapi/medias?pageIndex=0&pageSize=1000")).GetProperty("dataArray").EnumerateArray()
                .Where(item => item.GetProperty("positionId").GetString() == positionId).Select(item => item.GetProperty("id").GetString()!).ToArray();
            foreach (var id in contents)
            {
                // A PUT on each content publishes it, and the device listing below relies on that.
                await site.Admin.OkAsync(Put, $"adminapi/medias/{id}");
            }

            Assert.Equal(new[] { positionId }, (await entrance.GetOkAsync("api/entrance/media/positions")).Ids());
            var published = await entrance.GetOkAsync($"api/entrance/media/contents/{positionId}");
            Assert.Equal(contents.Order(), published.Ids().Order());
            // URLs come with a leading slash; trimming it resolves them against the client's base
            // address, path included, instead of the host root.
            Assert.Equal(HttpStatusCode.OK, (await entrance.GetAsync(published[0].GetProperty("resourceUrl").GetString()!.TrimStart('/'))).StatusCode);
            using var other = await site.LoginEntranceAsync(site.Entrance2);
            // Entrance2 never took this type, so it sees no positions.
            Assert.Empty((await other.GetOkAsync("api/entrance/media/positions")).EnumerateArray());
        }

        [Fact]
        public async Task D6_FaceEnrolledAtTheDoorIsStoredAndPushedToTheLinkedEntranceMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            // Entrance2 listens only on its own topic, so a push there shows that it was addressed
            // to it.
            await using var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Entrance2, $"local/{site.Entrance2}");
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            // The server issues the face id before enrolment, and it must not be 0.
            var faceId = (await entrance.GetOkAsync("api/entrance/face/faceId")).GetUInt32();
            Assert.NotEqual(0u, faceId);
            var form = Form(("houseId", site.House2), ("faceId", faceId.ToString()), ("data", "RkFDRQ=="), ("expiredData", "2030-01-01 00:00:00"));
            Assert.True((await entrance.OkAsync(Post, "api/entrance/face/setface", form)).GetBoolean());

            // The push must carry the same face id and house that Entrance1 enrolled.
            await mqtt.WaitAsync($"local/{site.Entrance2}", LocalMessageType.Face_AddOrUpdate, data => data.GetProperty("faceId").GetUInt32() == faceId && data.GetProperty("houseId").GetString() == site.House2);
            var faces = await entrance.GetOkAsync("api/entrance/face/getpage?pageIndex=0&pageSize=10");
            // The expiry comes back in the same format it was sent in.
            Assert.Equal("2030-01-01 00:00:00", Assert.Single(faces.GetProperty("dataArray").EnumerateArray()).GetProperty("expiredData").GetString());
        }

        [Fact]
        public async Task D7_EventLogsReachTheirDevicesAndTheApiEventChannelWithTheirImages()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await using var calling = await DeviceMqtt.ConnectAsync(this.host, site.CallingId, $"local/{site.CallingId}");
            await using var indoor = await DeviceMqtt.ConnectAsync(this.host, site.Indoor1Master, $"local/{site.Indoor1Master}");
            // The events client subscribes to every apievent subtopic with the multi-level
            // wildcard; its client id is made unique by the site number.
            await using var events = await DeviceMqtt.ConnectAsync(this.host, $"events{site.Number}", "apievent/#");
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);

            // An alarm log returns its new id, which is used to match the pushes.
            var alarmId = (await entrance.OkAsync(Post, "api/entrance/logs/alarm", Form(("alarmType", "1"), ("alarmTime", "2026-12-18 10:00:00")))).GetString();
            // The calling machine gets the alarm as Alarm_Invoke on its own topic, and the API
            // event channel publishes it under AlarmLog.
            await calling.WaitAsync($"local/{site.CallingId}", LocalMessageType.Alarm_Invoke, data => data.GetProperty("id").GetString() == alarmId);
            await events.WaitAsync("apievent/AlarmLog", payload => payload.GetProperty("data").GetProperty("id").GetString() == alarmId);

            var unlock = new { houseId = site.House1, houseName = "张三", houseAddress = "101室", unlockType = 1, cardNo = "C1", unlockTime = "2026-12-18 10:01:00" };
            var unlockId = (await entrance.OkAsync(Post, "api/entrance/logs/unlock", unlock)).GetString();
            // An unlock that names House1 reaches Indoor1Master as EM_Unlock_Invoke.
            await indoor.WaitAsync($"local/{site.Indoor1Master}", LocalMessageType.EM_Unlock_Invoke, data => data.GetProperty("id").GetString() == unlockId);
            // An unlock without house data is still accepted; nothing is waited for.
            await entrance.OkAsync(Post, "api/entrance/logs/unlock", new { unlockType = 2, unlockTime = "2026-12-18 10:02:00" });

            var intercom = new { houseName = "张三", houseAddress = "101室", beginTime = "2026-12-18 10:03:00", endTime = "2026-12-18 10:04:00" };
            var intercomId = (await entrance.OkAsync(Post, "api/entrance/logs/intercom", intercom)).GetString();
            await events.WaitAsync("apievent/IntercomLog", payload => payload.GetProperty("data").GetProperty("id").GetString() == intercomId);

            var jpeg = new byte[] { 0xff, 0xd8, 0xff, 0xe0, 1, 2, 3, 0xff, 0xd9 };
            var image = new ByteArrayContent(jpeg) { Headers = { ContentType = new MediaTypeHeaderValue("image/jpeg") } };
            // The image is posted as the raw body with an image/jpeg content type and addressed by
            // log id and log type.
            Assert.True((await entrance.OkAsync(Post, $"api/entrance/logs/updateimage?id={alarmId}&logType=AlarmLog", image)).GetBoolean());
            // The update is announced by another AlarmLog event whose imageSrc is a string, and
            // the file served from there must equal the posted bytes.
            var withImage = await events.WaitAsync("apievent/AlarmLog", payload => payload.GetProperty("data").GetProperty("imageSrc").ValueKind == JsonValueKind.String);
            Assert.Equal(jpeg, await entrance.GetByteArrayAsync(withImage.GetProperty("data").GetProperty("imageSrc").GetString()!.TrimStart('/')));
        }

        [Fact]
        public async Task D8_DebugLogUploadIsStoredForTheAdminAndAMissingFileIsRefused()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            // logDate is a date alone, and logFile is the file part.
            var upload = new MultipartFormDataContent { { new StringContent("2026-12-17"), "logDate" }, { new ByteArrayContent("line1\n"u8.ToArray()), "logFile", "dev.log" } };
            Assert.True((await entrance.OkAsync(Post, "api/entrance/logs/debuglogs", upload)).GetBoolean());

            var logs = (await site.Admin.GetOkAsync("adminapi/logs/debugs?pageIndex=0&pageSize=1000")).GetProperty("dataArray");
            var log = logs.EnumerateArray().Single(item => item.GetProperty("machineId").GetString() == site.Entrance1);
            // The date is stored and returned with a midnight time.
            Assert.Equal("2026-12-17 00:00:00", log.GetProperty("logDate").GetString());
            Assert.Equal("line1\n", await entrance.GetStringAsync(log.GetProperty("fileUri").GetString()!.TrimStart('/')));

            // The same form without the file part is refused with code 10.
            var missing = new MultipartFormDataContent { { new StringContent("2026-12-17"), "logDate" } };
            Assert.Equal(10, (await entrance.CallAsync(Post, "api/entrance/logs/debuglogs", missing)).GetProperty("code").GetInt32());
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
            // The save must finish within 30 seconds; the elapsed time is the assertion message.
            var watch = Stopwatch.StartNew();
            // The video is sent as the raw body, with the room and leave time in the query.
            Assert.True((await entrance.OkAsync(Post, $"api/entrance/leavevideo/save?roomStructId={site.Room1Id}&leaveTime=2026-12-18 10:10:00", video)).GetBoolean());
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), watch.Elapsed.ToString());

            // The slave indoor machine of room 101 receives the push on its own topic, with the
            // new id and the video URL.
            var pushed = await indoor.WaitAsync(topic, LocalMessageType.LeaveVideo_AddOrUpdate, data => data.GetProperty("roomStructId").GetString() == site.Room1Id);
            var id = pushed.GetProperty("data").GetProperty("id").GetString()!;
            // The stored file is served back byte for byte.
            Assert.Equal(mp4, await entrance.GetByteArrayAsync(pushed.GetProperty("data").GetProperty("videoUrl").GetString()!.TrimStart('/')));

            // Indoor routes are called without a login here.
            using var device = this.host.CreateClient();
            Assert.Equal(new[] { id }, (await device.GetOkAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}")).Ids());
            // A beginTime one second after the leave time filters the video out.
            Assert.Empty((await device.GetOkAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}&beginTime=2026-12-18 10:10:01")).EnumerateArray());
            Assert.True((await device.OkAsync(Delete, $"api/indoor/leavevideo/remove?id={id}")).GetBoolean());
            // Removing the video pushes LeaveVideo_Delete with the same id, and the listing is
            // empty afterwards.
            await indoor.WaitAsync(topic, LocalMessageType.LeaveVideo_Delete, data => data.GetProperty("id").GetString() == id);
            Assert.Empty((await device.GetOkAsync($"api/indoor/leavevideo/getall?roomStructId={site.Room1Id}")).EnumerateArray());
        }

        [Fact]
        public async Task D10_GuardDirectoryListsItsEntranceIndoorDoorAndOtherCallingMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            // A household door machine in room 101, for the directory.
            await site.Admin.OkAsync(Post, "adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id });
            // A second calling machine under the building, with its own account so the logins do
            // not clash.
            var otherGuard = (await site.Admin.OkAsync(Post, "adminapi/callingmachines", new { name = "b", loginAccount = $"{site.CallingAccount}b", loginPassword = "x", roomStructId = site.BuildingId })).GetProperty("id").GetString();
            using var calling = await site.LoginCallingAsync();

            Assert.Equal(new[] { site.Entrance1, site.Entrance2 }.Order(), (await calling.GetOkAsync("api/calling/entrancemachine/getall")).Ids().Order());
            // Unlike the entrance directory, the calling machine also sees the slave indoor
            // machine.
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave, site.Indoor2Master }.Order(), (await calling.GetOkAsync("api/calling/indoormachine/getall")).Ids().Order());
            Assert.Equal(new[] { site.Room1Id }, (await calling.GetOkAsync("api/calling/roomEntranceMachines")).Ids("roomStructId"));
            // The calling machine's own id is left out, and only the other guard is listed.
            Assert.Equal(new[] { otherGuard }, (await calling.GetOkAsync("api/calling/callingMachines")).Ids());
        }

        [Fact]
        public async Task D11_D12_IndoorAlarmReachesTheGuardsAndItsHandlingTheOthers()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var otherGuard = (await site.Admin.OkAsync(Post, "adminapi/callingmachines", new { name = "b", loginAccount = $"{site.CallingAccount}b", loginPassword = "x", roomStructId = site.BuildingId })).GetProperty("id").GetString()!;
            // The second guard listens on its own topic and receives both the alarm and its
            // handling.
            await using var guard = await DeviceMqtt.ConnectAsync(this.host, otherGuard, $"local/{otherGuard}");
            using var indoor = this.host.CreateClient();
            // Sent by a plain client, since indoor routes need no login here.
            var alarm = Form(("roomStructId", site.Room1Id), ("alarmType", "1"), ("alarmMessage", "紧急"));
            Assert.True((await indoor.OkAsync(Post, "api/indoor/alarm/invoke", alarm)).GetBoolean());
            var invoked = await guard.WaitAsync($"local/{otherGuard}", LocalMessageType.IndoorAlarm_Invoke, data => data.GetProperty("roomStructId").GetString() == site.Room1Id);
            // The alarm id comes from the push, because the invoke call returns only true.
            var alarmId = invoked.GetProperty("data").GetProperty("id").GetString();

            using var calling = await site.LoginCallingAsync();
            var handle = new { machineId = site.CallingId, alarmLogId = alarmId, handler = "保安甲" };
            // The site's calling machine handles the alarm, and the other guard is told who
            // handled it.
            Assert.True((await calling.OkAsync(Post, "api/calling/entrancemachine/handlealarm", handle)).GetBoolean());
            await guard.WaitAsync($"local/{otherGuard}", LocalMessageType.IndoorAlarm_Handled, data => data.GetProperty("handler").GetString() == "保安甲");
            // An unknown alarm id gives a successful call whose data is false.
            Assert.False((await calling.OkAsync(Post, "api/calling/entrancemachine/handlealarm", handle with { alarmLogId = "none" })).GetBoolean());
        }

        [Fact]
        public async Task D13_IndoorMachineIsProvisionedReportsItsVersionAndBecomesMaster()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            // Adds a non-master indoor machine in room 101.
            await site.Admin.OkAsync(Post, "adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = false });
            using var indoor = this.host.CreateClient();
            // The full name holds non-ASCII text, so it is escaped for the query.
            var fullName = Uri.EscapeDataString($"{site.Number}栋1单元101室");
            // Asking as master for the room returns the site's existing master, with its network
            // settings.
            var master = await indoor.GetOkAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=true&num=M");
            Assert.Equal(site.Indoor1Master, master.GetProperty("id").GetString());
            Assert.Equal(JsonValueKind.Object, master.GetProperty("localNetwork").ValueKind);
            // Non-masters are told apart by num: S1 and S2 get different ids, and asking again
            // with S1 returns the first id.
            var first = (await indoor.GetOkAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S1")).GetProperty("id").GetString();
            var second = (await indoor.GetOkAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S2")).GetProperty("id").GetString();
            Assert.NotEqual(first, second);
            Assert.Equal(first, (await indoor.GetOkAsync($"api/indoor/indoormachine?roomStructFullName={fullName}&isMaster=false&num=S1")).GetProperty("id").GetString());

            var route = $"api/indoor/indoormachine/{site.Indoor1Master}/version";
            // The first report is accepted with data true.
            var reported = await indoor.CallAsync(Put, route, new { kernelVersion = "k1", softwareVersion = "s1", macAddress = "AA:01" });
            Assert.True(reported.GetProperty("data").GetBoolean());
            // A report with a different MAC is read without checking its code; its msg names the
            // old address, and the record keeps the new version and MAC.
            var moved = await indoor.CallAsync(Put, route, new { kernelVersion = "k1", softwareVersion = "s2", macAddress = "AA:02" });
            Assert.Contains("AA:01", moved.GetProperty("msg").GetString());
            var record = await site.Admin.GetOkAsync($"adminapi/indoormachines/{site.Indoor1Master}");
            Assert.Equal(("s2", "AA:02"), (record.GetProperty("softwareVersion").GetString(), record.GetProperty("macAddress").GetString()));

            // Making the S1 machine master takes the flag off the former master.
            await indoor.OkAsync(Post, $"api/indoor/indoormachine/master?id={first}");
            Assert.True((await site.Admin.GetOkAsync($"adminapi/indoormachines/{first}")).GetProperty("isMaster").GetBoolean());
            Assert.False((await site.Admin.GetOkAsync($"adminapi/indoormachines/{site.Indoor1Master}")).GetProperty("isMaster").GetBoolean());
        }

        [Fact]
        public async Task D14_IndoorGetsItsDirectoryHouseholdsAndAnnouncements()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.OkAsync(Post, "adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id });
            // The announcement is then assigned to indoor machines by unit id, so machines in the
            // unit's rooms receive it.
            var announcement = await site.Admin.OkAsync(Post, "adminapi/announcements", new { title = $"停电{site.Number}", textContent = "后天停电" });
            (await site.Admin.PostAsJsonAsync($"adminapi/announcements/{announcement.GetProperty("id").GetString()}/indoorMachines", new[] { site.UnitId })).EnsureSuccessStatusCode();
            using var indoor = this.host.CreateClient();
            // Every directory route is queried with the same room.
            var query = $"getall?roomStructId={site.Room1Id}";

            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave }.Order(), (await indoor.GetOkAsync($"api/indoor/indoormachine/{query}")).Ids().Order());
            Assert.Equal(new[] { site.Entrance1, site.Entrance2 }.Order(), (await indoor.GetOkAsync($"api/indoor/entrancemachine/{query}")).Ids().Order());
            Assert.Equal(new[] { site.CallingId }, (await indoor.GetOkAsync($"api/indoor/callingmachine/{query}")).Ids());
            // The household door machine added above is the only one in the room.
            Assert.Single((await indoor.GetOkAsync($"api/indoor/roomentrancemachine/{query}")).EnumerateArray());
            // Only the house of room 101 is listed.
            Assert.Equal(new[] { site.House1 }, (await indoor.GetOkAsync($"api/indoor/house/{query}")).Ids());
            var announcements = await indoor.GetOkAsync($"api/indoor/announcement/{query}");
            Assert.Equal($"停电{site.Number}", Assert.Single(announcements.EnumerateArray()).GetProperty("title").GetString());
        }

        [Fact]
        public async Task D16_D17_IndoorBackupAndTemplatesAreUploadedAndAMissingFileIsRefused()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var indoor = this.host.CreateClient();
            // The backup is a file part named file; a GET with the same room returns its URI.
            var backup = new MultipartFormDataContent { { new ByteArrayContent("settings"u8.ToArray()), "file", "settings.cfg" } };
            Assert.True((await indoor.OkAsync(Post, $"api/indoor/backup?roomStructId={site.Room1Id}", backup)).GetBoolean());
            var stored = await indoor.GetOkAsync($"api/indoor/backup?roomStructId={site.Room1Id}");
            Assert.Equal("settings", await indoor.GetStringAsync(stored.GetProperty("fileUri").GetString()!.TrimStart('/')));

            foreach (var name in new[] { $"春节{site.Number}", $"国庆{site.Number}" })
            {
                // Templates use a file part named _file_.
                var template = new MultipartFormDataContent { { new ByteArrayContent("zip"u8.ToArray()), "_file_", "t.zip" } };
                await indoor.OkAsync(Post, $"api/indoor/template/add?name={name}", template);
            }
            var templates = await indoor.GetOkAsync("api/indoor/template/getall");
            // All tests share the templates, so only names that end with this site's number are
            // counted.
            Assert.Equal(2, templates.EnumerateArray().Count(item => item.GetProperty("name").GetString()!.EndsWith(site.Number.ToString())));

            foreach (var route in new[] { $"api/indoor/backup?roomStructId={site.Room1Id}", "api/indoor/template/add?name=x" })
            {
                // A form with no file part fails on both routes with code 10 and the file-required
                // message.
                var empty = await indoor.CallAsync(Post, route, new MultipartFormDataContent { { new StringContent("1"), "x" } });
                Assert.Equal((10, Resx.file_is_required), (empty.GetProperty("code").GetInt32(), empty.GetProperty("msg").GetString()));
            }
        }

        [Fact]
        public async Task D18_UnlockPasswordIsSetForTheRoomOfTheCallingIndoorMachine()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var indoor = this.host.CreateClient();
            // The call fails while no indoor machine is registered at the caller's address.
            var unknown = await indoor.CallAsync(Post, "api/UnlockPassword/SetUnlockPassword?password=1234");
            Assert.Equal(10, unknown.GetProperty("code").GetInt32());

            // An indoor machine in room 102 at the loopback address matches the test client, so
            // the next call sets the password for room 102.
            await site.Admin.OkAsync(Post, "adminapi/indoormachines", new { roomStructId = site.Room2Id, isMaster = false, localIp = "127.0.0.1" });
            await using var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Indoor2Master, "local");
            Assert.True((await indoor.OkAsync(Post, "api/UnlockPassword/SetUnlockPassword?password=1234")).GetBoolean());
            // The push for room 102 carries an unlockPassword string.
            await mqtt.WaitAsync("local", LocalMessageType.RoomStruct_AddOrUpdate, data => data.GetProperty("id").GetString() == site.Room2Id && data.GetProperty("unlockPassword").ValueKind == JsonValueKind.String);
        }

        [Fact]
        public async Task D19_MultiChannelAlarmBoxGetsItsSettingsAndChannels()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            // Two channels of alarm box 0 map room values 1 and 2, which come back below as rooms
            // 101 and 102.
            var channels = new[] { new { alarmIndex = 0, channelIndex = 0, room = 1, alarmType = 1 }, new { alarmIndex = 0, channelIndex = 1, room = 2, alarmType = 1 } };
            await site.Admin.OkAsync(Post, "adminapi/multichannelalarms", new { roomStructId = site.UnitId, multiChannelAlarmCount = 1, channelsPerAlarm = 4, channelRooms = channels });
            var box = (await site.Admin.GetOkAsync("adminapi/multichannelalarms?pageIndex=0&pageSize=1000")).GetProperty("dataArray").EnumerateArray()
                .Single(item => item.GetProperty("roomStructId").GetString() == site.UnitId);
            var id = box.GetProperty("id").GetString();
            // Gives the box a num so the device can fetch its settings by it; the allocated
            // localIp is sent back unchanged.
            await site.Admin.OkAsync(Put, $"adminapi/multichannelalarms/{id}", new { name = "box", num = $"MA{site.Number}", localIp = box.GetProperty("localIp").GetString() });

            using var device = this.host.CreateClient();
            var settings = await device.GetOkAsync($"api/indoor/multichannelalarms/MA{site.Number}");
            Assert.Equal(id, settings.GetProperty("id").GetString());
            Assert.Equal(JsonValueKind.Object, settings.GetProperty("localNetwork").ValueKind);
            // The channels route is spelled channles.
            var rooms = (await device.GetOkAsync($"api/indoor/multichannelalarms/{id}/channles")).Ids("roomStructId");
            Assert.Equal(new[] { site.Room1Id, site.Room2Id }.Order(), rooms.Order());
        }

        [Fact]
        public async Task D20_HouseholdDoorMachineGetsItsRoomsDoorAndIndoorMachines()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.OkAsync(Post, "adminapi/roomentrancemachines", new { name = "户门", roomStructId = site.Room1Id });
            using var device = this.host.CreateClient();
            // The door machine comes back with its network settings.
            var doors = await device.GetOkAsync($"api/roomentrance/roomentrancemachine/getall?roomStructId={site.Room1Id}");
            Assert.Equal(JsonValueKind.Object, Assert.Single(doors.EnumerateArray()).GetProperty("localNetwork").ValueKind);
            var indoors = await device.GetOkAsync($"api/roomentrance/indoormachine/getall?roomStructId={site.Room1Id}");
            // Both indoor machines of the room are listed.
            Assert.Equal(new[] { site.Indoor1Master, site.Indoor1Slave }.Order(), indoors.Ids().Order());
        }

        [Fact]
        public async Task D21_CommonDeviceServicesAnswer()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var device = this.host.CreateClient();
            Assert.Equal("ok", (await device.GetOkAsync("api/health")).GetString());

            var rooms = await device.GetOkAsync($"api/roomstruct/getchildren?parentId={site.UnitId}");
            // This comparison is not sorted, so the rooms must come in this order.
            Assert.Equal(new[] { $"{site.Number}栋1单元101室", $"{site.Number}栋1单元102室" }, rooms.Ids("fullName"));
            Assert.Contains(site.Room2Id, (await device.GetOkAsync("api/roomstruct/getallchildren")).Ids());

            // the last package is the newest one in effect
            foreach (var (version, effectTime) in new[] { (3, "2026-01-01 00:00:00"), (4, "2026-01-01 00:00:00"), (5, "2999-01-01 00:00:00") })
            {
                // The file name carries the package name and the version; each file holds one byte
                // equal to its version, so the download below shows which package was served.
                var file = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { (byte)version }), "file", $"com.t{site.Number}_{version}_1.0.{version}_1.apk" } };
                var package = await site.Admin.OkAsync(Post, "adminapi/upgradepackages/files", file);
                // The upload result becomes the create request as it stands, with effectTime
                // added.
                var input = JsonSerializer.Deserialize<Dictionary<string, object>>(package.GetRawText())!;
                input["effectTime"] = effectTime;
                await site.Admin.OkAsync(Post, "adminapi/upgradepackages", input);
            }
            // Version 5 is not yet in effect, so the latest package in effect is 4.
            var last = await device.GetOkAsync($"api/upgradepackage/last?packageName=com.t{site.Number}");
            Assert.Equal(4, last.GetProperty("versionCode").GetInt32());
            Assert.Equal(new byte[] { 4 }, await device.GetByteArrayAsync(last.GetProperty("fileUrl").GetString()!.TrimStart('/')));

            var community = await device.GetOkAsync("api/Communities");
            Assert.False(community.GetProperty("useRemoteIntercom").GetBoolean());
            // Remote intercom is off, and the platform URL is the host's own base address.
            Assert.Equal(this.host.BaseAddress.ToString(), community.GetProperty("remotePlatformUrl").GetString());
        }
    }
}
