/*
 * Builds per-test device setups on a running host. DeviceSite creates a building through the admin
 * API. It adds two entrance machines, one calling machine and three indoor machines, then one
 * resident per room, and hands out signed-in device clients. DeviceMqtt connects to the host's
 * MQTT broker, parses each received message as JSON and keeps it, and lets tests wait for a
 * message by type or by topic. DeviceSite's ids are filled only in CreateAsync, so no member is
 * meaningful before it returns. DeviceMqtt's message list is shared between the receive handler
 * and the waiting methods, so every access locks it.
 */
using System.Net;
using System.Text.Json;
using Application.LocalMqtts;
using MQTTnet;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// A building with two rooms and its devices, made through the admin API; each test makes its own.
    /// </summary>
    public sealed class DeviceSite
    {
        /// <summary>
        /// Shared by all sites in the process and advanced with Interlocked, so each resident gets
        /// a distinct telephone number even when sites are made concurrently.
        /// </summary>
        private static int houseCount;

        /// <summary>
        /// Login password for each entrance and calling machine made here; LoginAsync sends it
        /// back.
        /// </summary>
        public const string Password = "pwd";
        public HostFixture Host { get; private init; } = default!;
        public HttpClient Admin { get; private init; } = default!;
        /// <summary>
        /// Taken from the created building, it makes device account names distinct per site: number
        /// 7 gives em7a, em7b and cm7.
        /// </summary>
        public int Number { get; private set; }
        public string BuildingId { get; private set; } = "";
        public string UnitId { get; private set; } = "";
        public string Room1Id { get; private set; } = "";
        public string Room2Id { get; private set; } = "";
        public string Entrance1 => $"em{this.Number}a";
        public string Entrance2 => $"em{this.Number}b";
        public string CallingAccount => $"cm{this.Number}";
        public string CallingId { get; private set; } = "";
        public string Indoor1Master { get; private set; } = "";
        public string Indoor1Slave { get; private set; } = "";
        public string Indoor2Master { get; private set; } = "";
        public string House1 { get; private set; } = "";
        public string House2 { get; private set; } = "";

        public static async Task<DeviceSite> CreateAsync(HostFixture host)
        {
            // The admin client signs in first, and every later call of this site goes through it.
            var site = new DeviceSite { Host = host, Admin = await host.CreateAdminClientAsync() };
            var admin = site.Admin;
            // The building result is looked up by structure name; the four lookups pick the
            // building, its first unit and its two rooms.
            var building = await admin.CreateBuildingAsync();
            site.Number = building.Number;
            (site.BuildingId, site.UnitId, site.Room1Id, site.Room2Id) = (building["栋"], building["栋1单元"], building["栋1单元101室"], building["栋1单元102室"]);

            // Both entrance machines hang off the building, not a room, and use their own id as
            // login account.
            foreach (var id in new[] { site.Entrance1, site.Entrance2 })
            {
                await admin.OkAsync(HttpMethod.Post, $"adminapi/entrancemachines?id={id}", new { name = id, loginAccount = id, loginPassword = Password, roomStructId = site.BuildingId });
            }
            // Only the calling machine's id is read back; the entrance machines are known by the
            // ids passed in the query.
            site.CallingId = (await admin.OkAsync(HttpMethod.Post, "adminapi/callingmachines", new { name = site.CallingAccount, loginAccount = site.CallingAccount, loginPassword = Password, roomStructId = site.BuildingId })).Str("id");

            // Room 1 gets a master and a slave indoor machine, room 2 only a master; the responses
            // are not read, so the ids come from the list below.
            await admin.OkAsync(HttpMethod.Post, "adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = true });
            await admin.OkAsync(HttpMethod.Post, "adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = false });
            await admin.OkAsync(HttpMethod.Post, "adminapi/indoormachines", new { roomStructId = site.Room2Id, isMaster = true });
            // The list holds indoor machines of every site on this host; filtering by this site's
            // room ids picks its own.
            var indoors = (await admin.GetOkAsync("adminapi/indoormachines?pageIndex=0&pageSize=1000")).Items();
            // Single throws when a room has no machine or several of that role, so a wrong setup
            // fails here.
            string Indoor(string roomId, bool master) => indoors.Single(item => item.Str("roomStructId") == roomId && item.GetProperty("isMaster").GetBoolean() == master).Str("iM_ID");
            site.Indoor1Master = Indoor(site.Room1Id, true);
            site.Indoor1Slave = Indoor(site.Room1Id, false);
            site.Indoor2Master = Indoor(site.Room2Id, true);

            // One resident per room; both ids are kept for the tests.
            site.House1 = await site.AddHouseAsync("张三", site.Room1Id);
            site.House2 = await site.AddHouseAsync("李四", site.Room2Id);
            return site;
        }

        /// <summary>
        /// A resident living in a room; the room's entrance machines are linked to it.
        /// </summary>
        public async Task<string> AddHouseAsync(string name, string roomId)
        {
            // The counter is padded to eight digits after 139, e.g. the third resident gets
            // 13900000003, and that value is also sent as citizenship number.
            var telephone = $"139{Interlocked.Increment(ref houseCount):D8}";
            var id = (await this.Admin.OkAsync(HttpMethod.Post, "adminapi/houses", new { houseType = 0, name, telephone, citizenshipNumber = telephone })).Str("id");
            // The body is an array of room ids, linking the resident to just the given room.
            await this.Admin.OkAsync(HttpMethod.Post, $"adminapi/houses/{id}/HouseRooms", new[] { roomId });
            return id;
        }

        public Task<HttpClient> LoginEntranceAsync(string account) => this.LoginAsync("api/entrance/system/login", account);

        public Task<HttpClient> LoginCallingAsync() => this.LoginAsync("api/calling/system/login", this.CallingAccount);

        /// <summary>
        /// Each login uses a fresh client with its own cookie container, so the device session
        /// stays apart from the admin client and other devices.
        /// </summary>
        private async Task<HttpClient> LoginAsync(string route, string account)
        {
            var client = this.Host.CreateClient();
            await client.OkAsync(HttpMethod.Post, route, new { account, password = Password });
            return client;
        }
    }

    /// <summary>
    /// A device's connection to the local MQTT broker, keeping what it receives.
    /// </summary>
    public sealed class DeviceMqtt : IAsyncDisposable
    {
        /// <summary>
        /// One broker connection per device; DisposeAsync disconnects and disposes it.
        /// </summary>
        private readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();
        /// <summary>
        /// Messages in arrival order, with topic and cloned JSON root; guarded by locking the list
        /// itself because the receive handler and the waits run apart.
        /// </summary>
        private readonly List<(string Topic, JsonElement Payload)> messages = new();
        /// <summary>
        /// Index of the first message NextAsync has not examined yet; WaitAsync ignores it and
        /// scans the whole list.
        /// </summary>
        private int next;

        public static async Task<DeviceMqtt> ConnectAsync(HostFixture host, string clientId, params string[] topics)
        {
            // Without a local address the connection starts from loopback.
            return await ConnectAsync(host, clientId, IPAddress.Loopback, topics);
        }

        public static async Task<DeviceMqtt> ConnectAsync(HostFixture host, string clientId, IPAddress localAddress, params string[] topics)
        {
            var mqtt = new DeviceMqtt();
            // The handler is attached before connecting and subscribing, so messages arriving
            // right after a subscription are kept.
            mqtt.client.ApplicationMessageReceivedAsync += e =>
            {
                // The root element is cloned because the parsed document is disposed when the
                // handler returns.
                using var document = JsonDocument.Parse(e.ApplicationMessage.ConvertPayloadToString());
                lock (mqtt.messages) mqtt.messages.Add((e.ApplicationMessage.Topic, document.RootElement.Clone()));
                return Task.CompletedTask;
            };
            // The broker is reached on loopback at the host's MQTT port; only the local end
            // changes with localAddress, and port 0 lets the system choose it.
            var options = new MqttClientOptionsBuilder()
                .WithClientId(clientId)
                .WithEndPoint(new IPEndPoint(IPAddress.Loopback, host.MqttPort))
                .WithTcpServer(tcp => tcp.LocalEndpoint = new IPEndPoint(localAddress, 0))
                .Build();
            await mqtt.client.ConnectAsync(options);
            foreach (var topic in topics)
            {
                await mqtt.client.SubscribeAsync(topic);
            }
            return mqtt;
        }

        /// <summary>
        /// The next LocalMqttMessage of the given type after those taken before (others are skipped): its topic and data.
        /// </summary>
        public async Task<(string Topic, JsonElement Data)> NextAsync(LocalMessageType type)
        {
            (string Topic, JsonElement Data) found = default;
            // Polled through Api.EventuallyAsync with 10 as its limit; each poll resumes the scan
            // at next.
            var received = await Api.EventuallyAsync(() =>
            {
                lock (this.messages)
                {
                    // Messages of other types are passed over for good: with next at 2 and the
                    // wanted type at index 4, next ends at 5 and the next call starts there.
                    for (; this.next < this.messages.Count; this.next++)
                    {
                        var (topic, payload) = this.messages[this.next];
                        if (payload.TryGetProperty("type", out var messageType) && messageType.GetInt32() == (int)type)
                        {
                            // Returning skips the loop's own increment, so next is moved past the
                            // found message here.
                            this.next++;
                            found = (topic, payload.GetProperty("data"));
                            return Task.FromResult(true);
                        }
                    }
                }
                return Task.FromResult(false);
            }, 10);
            // On timeout the test fails naming the type; found keeps its default only then.
            Assert.True(received, $"no {type} push");
            return found;
        }

        /// <summary>
        /// Waits for a LocalMqttMessage of the given type on the topic.
        /// </summary>
        public Task<JsonElement> WaitAsync(string topic, LocalMessageType type, Func<JsonElement, bool>? match = null)
        {
            // The short-circuit keeps match from running on messages of other types, and match
            // sees only the data property.
            return this.WaitAsync(topic, payload => payload.GetProperty("type").GetInt32() == (int)type && (match == null || match(payload.GetProperty("data"))));
        }

        public async Task<JsonElement> WaitAsync(string topic, Func<JsonElement, bool> match)
        {
            JsonElement found = default;
            var received = await Api.EventuallyAsync(() =>
            {
                lock (this.messages)
                {
                    // Every poll scans all messages from the start, so a message already returned
                    // by an earlier wait or by NextAsync can match again.
                    var matching = this.messages.Where(item => item.Topic == topic && match(item.Payload)).Select(item => item.Payload).ToArray();
                    // The first match in arrival order is returned.
                    found = matching.FirstOrDefault();
                    return Task.FromResult(matching.Length > 0);
                }
            }, 10);
            // On timeout the failure text lists every message received so far, with its topic and
            // payload.
            if (!received)
                lock (this.messages) Assert.Fail($"no such message on {topic}; got: {string.Join("; ", this.messages.Select(item => item.Topic + " " + item.Payload))}");
            return found;
        }

        public async ValueTask DisposeAsync()
        {
            // Disconnect is awaited before Dispose, so the broker sees the session end before the
            // client is released.
            await this.client.DisconnectAsync();
            this.client.Dispose();
        }
    }
}
