/*
 * Tests the host's UDP discovery replies and its local MQTT broker from the device side. A raw UDP
 * socket asks for the server marker and for the network settings, and these are compared with the
 * admin system config. An MQTT client connected under an entrance machine's id must show up online
 * with its subscriptions, receive admin changes, and go offline when it disconnects.
 */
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
        private static readonly HttpMethod Post = HttpMethod.Post;
        private readonly HostFixture host;

        public BroadcastAndMqttTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task N1_UdpDiscoveryAnswersTheServerMarkAndTheNetworkSettings()
        {
            // Port 0 lets the system choose a free local port.
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var server = new IPEndPoint(IPAddress.Loopback, this.host.UdpPort);
            // An empty datagram goes first and must draw no reply; any reply would be read as the
            // answer to a later request, and the JSON parse below would fail.
            await udp.SendAsync(Array.Empty<byte>(), server);
            await udp.SendAsync("GET_SERVER_IPADDRESS"u8.ToArray(), server);
            Assert.Equal("THIS_IS_FROM_SERVER", Encoding.ASCII.GetString(await ReceiveAsync(udp)));

            await udp.SendAsync("SERVER_NETWORK"u8.ToArray(), server);
            var reply = JsonDocument.Parse(await ReceiveAsync(udp)).RootElement;
            using var admin = await this.host.CreateAdminClientAsync();
            var config = await admin.GetOkAsync("adminapi/sysconfigs");
            Assert.Equal("SERVER_NETWORK", reply.GetProperty("action").GetString());
            // The reply echoes the sender's address, which is loopback here.
            Assert.Equal("127.0.0.1", reply.GetProperty("clientIp").GetString());
            Assert.True(IPAddress.TryParse(reply.GetProperty("serverIp").GetString(), out _));
            Assert.Equal(config.GetProperty("subnetMask").GetString(), reply.GetProperty("serverSubnetMask").GetString());
            Assert.Equal(config.GetProperty("gateway").GetString(), reply.GetProperty("serverGateway").GetString());
            Assert.Equal(config.GetProperty("dns").GetString(), reply.GetProperty("serverDNS").GetString());

            // The HTTP route returns the same marker as UDP.
            Assert.Equal("THIS_IS_FROM_SERVER", await admin.GetStringAsync("broadcastApi/GetServerIPAddress"));
        }

        [Fact]
        public async Task N2_B4_DeviceGoesOnlineWithItsClientIdGetsAdminChangesAndGoesOffline()
        {
            var site = await DeviceSite.CreateAsync(this.host);
            var topic = $"local/{site.Entrance1}";
            await using (var mqtt = await DeviceMqtt.ConnectAsync(this.host, site.Entrance1, "local", topic))
            {
                // The online state is updated after the connect, so it is polled.
                Assert.True(await this.IsOnlineEventuallyAsync(site.Admin, $"adminapi/entrancemachines/{site.Entrance1}", true));
                var subscriptions = await site.Admin.GetOkAsync($"mqttApi/{site.Entrance1}/Subscriptions");
                // Subscriptions come back in no fixed order; both the shared topic and the
                // machine's own topic must be present.
                Assert.Equal(new[] { "local", topic }, subscriptions.GetProperty("topicFilters").Ids("topic").Order());
                Assert.Equal(site.Entrance1, (await site.Admin.GetOkAsync($"mqttApi/{site.Entrance1}/ClientStatus")).GetProperty("id").GetString());

                await site.Admin.OkAsync(Post, $"adminapi/houses/{site.House1}/Cards", new { data = $"{site.Number}N2" });
                await mqtt.WaitAsync(topic, LocalMessageType.Card_AddOrUpdate, data => data.GetProperty("data").GetString() == $"{site.Number}N2");
                await site.Admin.OkAsync(Post, "adminapi/roomstructs", new { parentID = site.BuildingId, isRoom = true, name = "103室" });
                // A room created directly under the building is pushed on the shared topic, with
                // the building number in its full name.
                await mqtt.WaitAsync("local", LocalMessageType.RoomStruct_AddOrUpdate, data => data.GetProperty("fullName").GetString() == $"{site.Number}栋103室");
            }
            // Leaving the await using block disconnects the client, after which the machine must
            // turn offline within the poll time.
            Assert.True(await this.IsOnlineEventuallyAsync(site.Admin, $"adminapi/entrancemachines/{site.Entrance1}", false));
        }

        private Task<bool> IsOnlineEventuallyAsync(HttpClient admin, string route, bool online)
        {
            // Polls the machine record for up to the default five seconds until isOnline matches.
            return Api.EventuallyAsync(async () => (await admin.GetOkAsync(route)).GetProperty("isOnline").GetBoolean() == online);
        }

        private static async Task<byte[]> ReceiveAsync(UdpClient udp)
        {
            // After five seconds with no reply the receive is cancelled, so the test fails instead
            // of hanging.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            return (await udp.ReceiveAsync(timeout.Token)).Buffer;
        }
    }
}
