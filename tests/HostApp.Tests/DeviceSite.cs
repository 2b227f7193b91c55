using System.Net;
using System.Net.Http.Json;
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
        private static int count = 10;
        private static int houseCount;

        public const string Password = "pwd";
        public HostFixture Host { get; private init; } = default!;
        public HttpClient Admin { get; private init; } = default!;
        public int Number { get; private init; }
        public string BuildingId { get; private set; } = "";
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
            var site = new DeviceSite { Host = host, Admin = await host.CreateAdminClientAsync(), Number = Interlocked.Increment(ref count) };
            var admin = site.Admin;
            site.BuildingId = (await admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = "RS0", isRoom = false, name = $"{site.Number}栋" }).DataAsync()).GetProperty("id").GetString()!;
            site.Room1Id = (await admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = site.BuildingId, isRoom = true, name = "101室" }).DataAsync()).GetProperty("id").GetString()!;
            site.Room2Id = (await admin.PostAsJsonAsync("adminapi/roomstructs", new { parentID = site.BuildingId, isRoom = true, name = "102室" }).DataAsync()).GetProperty("id").GetString()!;

            foreach (var id in new[] { site.Entrance1, site.Entrance2 })
            {
                await admin.PostAsJsonAsync($"adminapi/entrancemachines?id={id}", new { name = id, loginAccount = id, loginPassword = Password, roomStructId = site.BuildingId }).DataAsync();
            }
            site.CallingId = (await admin.PostAsJsonAsync("adminapi/callingmachines", new { name = site.CallingAccount, loginAccount = site.CallingAccount, loginPassword = Password, roomStructId = site.BuildingId }).DataAsync()).GetProperty("id").GetString()!;

            await admin.PostAsJsonAsync("adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = true }).DataAsync();
            await admin.PostAsJsonAsync("adminapi/indoormachines", new { roomStructId = site.Room1Id, isMaster = false }).DataAsync();
            await admin.PostAsJsonAsync("adminapi/indoormachines", new { roomStructId = site.Room2Id, isMaster = true }).DataAsync();
            var indoors = (await admin.GetAsync("adminapi/indoormachines?pageIndex=0&pageSize=1000").DataAsync()).GetProperty("dataArray").EnumerateArray().ToArray();
            string Indoor(string roomId, bool master) => indoors.Single(item => item.GetProperty("roomStructId").GetString() == roomId && item.GetProperty("isMaster").GetBoolean() == master).GetProperty("iM_ID").GetString()!;
            site.Indoor1Master = Indoor(site.Room1Id, true);
            site.Indoor1Slave = Indoor(site.Room1Id, false);
            site.Indoor2Master = Indoor(site.Room2Id, true);

            site.House1 = await site.AddHouseAsync("张三", site.Room1Id);
            site.House2 = await site.AddHouseAsync("李四", site.Room2Id);
            return site;
        }

        /// <summary>
        /// A resident living in a room; the room's entrance machines are linked to it.
        /// </summary>
        public async Task<string> AddHouseAsync(string name, string roomId)
        {
            var telephone = $"139{Interlocked.Increment(ref houseCount):D8}";
            var house = await this.Admin.PostAsJsonAsync("adminapi/houses", new { houseType = 0, name, telephone, citizenshipNumber = telephone }).DataAsync();
            var id = house.GetProperty("id").GetString()!;
            await this.Admin.PostAsJsonAsync($"adminapi/houses/{id}/HouseRooms", new[] { roomId }).DataAsync();
            return id;
        }

        public Task<HttpClient> LoginEntranceAsync(string account) => this.LoginAsync("api/entrance/system/login", account);

        public Task<HttpClient> LoginCallingAsync() => this.LoginAsync("api/calling/system/login", this.CallingAccount);

        private async Task<HttpClient> LoginAsync(string route, string account)
        {
            var client = this.Host.CreateClient();
            await client.PostAsJsonAsync(route, new { account, password = Password }).DataAsync();
            return client;
        }
    }

    /// <summary>
    /// A device's connection to the local MQTT broker, keeping what it receives.
    /// </summary>
    public sealed class DeviceMqtt : IAsyncDisposable
    {
        private readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();
        private readonly List<(string Topic, JsonElement Payload)> messages = new();
        private int next;

        public static async Task<DeviceMqtt> ConnectAsync(HostFixture host, string clientId, params string[] topics)
        {
            return await ConnectAsync(host, clientId, IPAddress.Loopback, topics);
        }

        public static async Task<DeviceMqtt> ConnectAsync(HostFixture host, string clientId, IPAddress localAddress, params string[] topics)
        {
            var mqtt = new DeviceMqtt();
            mqtt.client.ApplicationMessageReceivedAsync += e =>
            {
                using var document = JsonDocument.Parse(e.ApplicationMessage.ConvertPayloadToString());
                lock (mqtt.messages) mqtt.messages.Add((e.ApplicationMessage.Topic, document.RootElement.Clone()));
                return Task.CompletedTask;
            };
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
        public (string Topic, JsonElement Data) Next(LocalMessageType type)
        {
            for (var i = 0; i < 100; i++)
            {
                lock (this.messages)
                {
                    for (; this.next < this.messages.Count; this.next++)
                    {
                        var (topic, payload) = this.messages[this.next];
                        if (payload.TryGetProperty("type", out var messageType) && messageType.GetInt32() == (int)type)
                        {
                            this.next++;
                            return (topic, payload.GetProperty("data"));
                        }
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException($"no {type} push");
        }

        /// <summary>
        /// Waits for a LocalMqttMessage of the given type on the topic.
        /// </summary>
        public Task<JsonElement> WaitAsync(string topic, LocalMessageType type, Func<JsonElement, bool>? match = null)
        {
            return this.WaitAsync(topic, payload => payload.GetProperty("type").GetInt32() == (int)type && (match == null || match(payload.GetProperty("data"))));
        }

        public async Task<JsonElement> WaitAsync(string topic, Func<JsonElement, bool> match)
        {
            for (var i = 0; i < 100; i++)
            {
                lock (this.messages)
                {
                    var found = this.messages.Where(item => item.Topic == topic && match(item.Payload)).Select(item => item.Payload).ToArray();
                    if (found.Length > 0)
                        return found[0];
                }
                await Task.Delay(100);
            }
            lock (this.messages) Assert.Fail($"no such message on {topic}; got: {string.Join("; ", this.messages.Select(item => item.Topic + " " + item.Payload))}");
            return default;
        }

        public async ValueTask DisposeAsync()
        {
            await this.client.DisconnectAsync();
            this.client.Dispose();
        }
    }

    public static class JsonResults
    {
        public static async Task<JsonElement> ReadAsync(this Task<HttpResponseMessage> response)
        {
            return await (await response).Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// The data of a result with code 0 (admin and device results alike).
        /// </summary>
        public static async Task<JsonElement> DataAsync(this Task<HttpResponseMessage> response)
        {
            var result = await response.ReadAsync();
            Assert.True(result.TryGetProperty("code", out var code) && code.GetInt32() == 0, result.ToString());
            return result.GetProperty("data");
        }

        public static string[] Ids(this JsonElement array, string name = "id")
        {
            return array.EnumerateArray().Select(item => item.GetProperty(name).GetString()!).ToArray();
        }

        public static FormUrlEncodedContent Form(params (string Key, string Value)[] values)
        {
            return new FormUrlEncodedContent(values.Select(item => new KeyValuePair<string, string>(item.Key, item.Value)));
        }
    }
}
