/*
 * Checks device-facing HTTP rules against a host shared by the xUnit "host" collection. A form
 * post lands in the unlock log with typed values, and each device route refuses clients of another
 * machine type or with no login. Indoor routes answer without login, and an unknown room yields no
 * announcements. Each test builds its own DeviceSite from the fixture, logs in only the device
 * clients it needs, and reads results back through the admin API or the device replies.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;
using static HostApp.Tests.Api;

namespace HostApp.Tests
{
    /// <summary>
    /// The rules the device jobs rest on: form posts turned into JSON, device authorization, the V1 page and an unknown room.
    /// </summary>
    [Collection("host")]
    public class DeviceRulesTests
    {
        private static readonly HttpMethod Post = HttpMethod.Post;
        private readonly HostFixture host;

        public DeviceRulesTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task FormValuesReachAJsonBoundActionWithTheirTypes()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            // Every value is posted as text; the empty similarity is meant to come back as null
            // rather than fail to bind.
            var form = Form(("unlockType", "Face"), ("isIn", "true"), ("temperature", "36.5"), ("similarity", ""), ("unlockTime", "2026-12-18 10:05:00"), ("houseName", site.Entrance1));
            await entrance.OkAsync(Post, "api/entrance/logs/unlock", form);

            // The large page size keeps the new log on one page; Single then fails unless exactly
            // one log carries this entrance's house name.
            var logs = (await site.Admin.GetOkAsync("adminapi/logs/unlocks?pageIndex=0&pageSize=1000")).GetProperty("dataArray");
            var log = logs.EnumerateArray().Single(item => item.GetProperty("houseName").GetString() == site.Entrance1);
            Assert.Equal(6, log.GetProperty("unlockType").GetInt32());
            Assert.True(log.GetProperty("isIn").GetBoolean());
            Assert.Equal(36.5, log.GetProperty("temperature").GetDouble());
            Assert.Equal(JsonValueKind.Null, log.GetProperty("similarity").ValueKind);
            Assert.Equal("2026-12-18 10:05:00", log.GetProperty("unlockTime").GetString());

            // An alarmType that cannot be bound is answered with code 10 in the reply body.
            var wrong = await entrance.CallAsync(Post, "api/entrance/logs/alarm", Form(("alarmType", "none"), ("alarmTime", "2026-12-18 10:05:00")));
            Assert.Equal(10, wrong.GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task DeviceRoutesAcceptOnlyTheirMachineTypeAndIndoorRoutesAreOpen()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            using var entrance = await site.LoginEntranceAsync(site.Entrance1);
            using var calling = await site.LoginCallingAsync();
            using var anonymous = this.host.CreateClient();

            // Each pair sends a client to a route outside its own machine type, or without any
            // login, and each must get 401 with code 2.
            foreach (var (client, route) in new[] { (calling, "api/entrance/indoormachine/getall"), (entrance, "api/calling/indoormachine/getall"), (anonymous, "api/entrance/media/positions") })
            {
                var response = await client.GetAsync(route);
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                Assert.Equal(2, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetInt32());
            }
            var upload = await anonymous.PostAsync("api/entrance/logs/updateimage?id=x&logType=AlarmLog", new ByteArrayContent(new byte[] { 1 }));
            Assert.Equal(HttpStatusCode.Unauthorized, upload.StatusCode);
            // An unmatched path under the entrance prefix answers 404 rather than 401, even for
            // the anonymous client.
            Assert.Equal(HttpStatusCode.NotFound, (await anonymous.PostAsync("api/entrance/nothing", Form(("num", "1")))).StatusCode);

            await entrance.GetOkAsync("api/entrance/indoormachine/getall");
            await calling.GetOkAsync("api/calling/indoormachine/getall");
            // The indoor route succeeds for the anonymous client.
            await anonymous.GetOkAsync($"api/indoor/indoormachine/getall?roomStructId={site.Room1Id}");
        }

        [Fact]
        public async Task AnUnknownRoomGetsNoAnnouncements()
        {
            using var device = this.host.CreateClient();
            // A room id that matches no room gives an empty array, not an error.
            Assert.Empty((await device.GetOkAsync("api/indoor/announcement/getall?roomStructId=none")).EnumerateArray());
        }
    }
}
