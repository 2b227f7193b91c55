using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Application.LocalMqtts;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// UDP discovery (N1) and the local MQTT broker with the devices' online state (N2, B4).
    /// </summary>
    [Collection("host")]
    public class BroadcastAndMqttTests
    {
        private readonly HostFixture host;

        public BroadcastAndMqttTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task N1_UdpDiscoveryAnswersTheServerMarkAndTheNetworkSettings()
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var server = new IPEndPoint(IPAddress.Loopback, this.host.UdpPort);
            await udp.SendAsync("GET_SERVER_IPADDRESS"u8.ToArray(), server);
            Assert.Equal("THIS_IS_FROM_SERVER", Encoding.ASCII.GetString(await ReceiveAsync(udp)));

            await udp.SendAsync("SERVER_NETWORK"u8.ToArray(), server);
            var reply = JsonDocument.Parse(await ReceiveAsync(udp)).RootElement;
            using var admin = await this.host.CreateAdminClientAsync();
            var config = await admin.GetAsync("adminapi/sysconfigs").DataAsync();
            Assert.Equal("SERVER_NETWORK", reply.GetProperty("action").GetString());
            Assert.Equal("127.0.0.1", reply.GetProperty("clientIp").GetString());
            Assert.True(IPAddress.TryParse(reply.GetProperty("serverIp").GetString(), out _));
            Assert.Equal(config.GetProperty("subnetMask").GetString(), reply.GetProperty("serverSubnetMask").GetString());
            Assert.Equal(config.GetProperty("gateway").GetString(), reply.GetProperty("serverGateway").GetString());
            Assert.Equal(config.GetProperty("dns").GetString(), reply.GetProperty("serverDNS").GetString());

            Assert.Equal("THIS_IS_FROM_SERVER", await admin.GetStringAsync("broadcastApi/GetServerIPAddress"));
        }

        [Fact]
        public async Task N2_B4_DeviceGoesOnlineWithItsClientIdGetsAdminChangesAndGoesOffline()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var topic = $"local/{site.Entrance1}";
            await using (var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Entrance1, "local", topic))
            {
                Assert.True(await this.IsOnlineEventuallyAsync(site.Admin, $"adminapi/entrancemachines/{site.Entrance1}", true));
                var subscriptions = await site.Admin.GetAsync($"mqttApi/{site.Entrance1}/Subscriptions").DataAsync();
                Assert.Equal(new[] { "local", topic }, subscriptions.GetProperty("topicFilters").Ids("topic").Order());
                Assert.Equal(site.Entrance1, (await site.Admin.GetAsync($"mqttApi/{site.Entrance1}/ClientStatus").DataAsync()).GetProperty("id").GetString());

                await site.Admin.PostAsJsonAsync($"adminapi/houses/{site.House1}/Cards", new { data = $"{site.Number}N2" }).DataAsync();
                await mqtt.WaitAsync(topic, LocalMessageType.Card_AddOrUpdate, data => data.GetProperty("data").GetString() == $"{site.Number}N2");
                await site.Admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = site.BuildingId, isRoom = true, name = "103室" }).DataAsync();
                await mqtt.WaitAsync("local", LocalMessageType.RoomStruct_AddOrUpdate, data => data.GetProperty("fullName").GetString() == $"{site.Number}栋103室");
            }
            Assert.True(await this.IsOnlineEventuallyAsync(site.Admin, $"adminapi/entrancemachines/{site.Entrance1}", false));
        }

        [Fact]
        public async Task B4_MultiChannelAlarmBoxGoesOnlineAndCanBeRebooted()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            await site.Admin.PostAsJsonAsync("adminapi/multichannelalarms", new { roomStructId = site.BuildingId, multiChannelAlarmCount = 1, channelsPerAlarm = 2, channelRooms = Array.Empty<object>() }).DataAsync();
            var id = (await site.Admin.GetAsync("adminapi/multichannelalarms?pageIndex=0&pageSize=1000").DataAsync()).GetProperty("dataArray").EnumerateArray()
                .Single(item => item.GetProperty("roomStructId").GetString() == site.BuildingId).GetProperty("id").GetString()!;
            await using var mqtt = await DeviceMqtt.ConnectAsync(this.host, id, $"local/{id}");
            Assert.True(await Api.EventuallyAsync(async () => (await site.Admin.PostAsync($"adminapi/multichannelalarms/{id}/reboots", null).ReadAsync()).GetProperty("code").GetInt32() == 0));
            await mqtt.WaitAsync($"local/{id}", payload => payload.GetProperty("type").GetInt32() == (int)LocalMessageType.Reboot);
        }

        [Fact]
        public async Task U2_AClientIdUsedFromTwoAddressesIsShownAsAConflict()
        {
            var clientId = "conflict" + Guid.NewGuid().ToString("N");
            await using (await DeviceMqtt.ConnectAsync(this.host, clientId))
            {
            }
            await using var second = await DeviceMqtt.ConnectAsync(this.host, clientId, IPAddress.Parse("127.0.0.2"));
            using var client = this.host.CreateClient();
            var records = await client.GetAsync("mqttApi/ConflictRecords").DataAsync();
            var record = records.EnumerateArray().Single(item => item.GetProperty("clientId").GetString() == clientId);
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, record.GetProperty("ipAdddresses").EnumerateArray().Select(item => item.GetString()).Order());
            Assert.True(await Api.EventuallyAsync(async () => (await client.GetAsync($"mqttApi/{clientId}/ClientStatus").DataAsync()) is { ValueKind: JsonValueKind.Object } status && status.GetProperty("endpoint").GetString()!.StartsWith("127.0.0.2:")));
        }

        private Task<bool> IsOnlineEventuallyAsync(HttpClient admin, string route, bool online)
        {
            return Api.EventuallyAsync(async () => (await admin.GetAsync(route).DataAsync()).GetProperty("isOnline").GetBoolean() == online);
        }

        private static async Task<byte[]> ReceiveAsync(UdpClient udp)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            return (await udp.ReceiveAsync(timeout.Token)).Buffer;
        }
    }
}
