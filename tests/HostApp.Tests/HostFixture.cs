using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// Starts the host's own executable from a copy of its build output, on free ports, once for all host tests.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        private readonly Process process;
        private readonly bool ownsFolder;
        private readonly TcpListener faceServer = new(IPAddress.Loopback, 0);
        private readonly MQTTnet.Server.MqttServer cloudBroker;

        public string Folder { get; }
        public int HttpPort { get; } = FreePort(SocketType.Stream);
        public int MqttPort { get; } = FreePort(SocketType.Stream);
        public int UdpPort { get; } = FreePort(SocketType.Dgram);
        public Uri BaseAddress => new($"http://127.0.0.1:{this.HttpPort}/");

        private readonly System.Text.StringBuilder output = new();

        /// <summary>
        /// What the host wrote to its console so far.
        /// </summary>
        public string Output
        {
            get { lock (this.output) return this.output.ToString(); }
        }

        public HostFixture()
            : this(null)
        {
        }

        /// <summary>
        /// Starts the host again in the folder of an earlier one.
        /// </summary>
        public static HostFixture StartIn(string folder, string? arguments = null) => new(folder, arguments);

        /// <summary>
        /// Starts a host in a fresh copy of the build output with more arguments (a later value of a key wins).
        /// </summary>
        public static HostFixture StartWith(string arguments) => new(null, arguments);

        /// <summary>
        /// Starts the host in <paramref name="folder"/>, or in a fresh copy of the build output when it is null.
        /// </summary>
        private HostFixture(string? folder, string? extraArguments = null)
        {
            this.ownsFolder = folder == null;
            if (folder == null)
            {
                var configuration = typeof(HostFixture).Assembly.Location.Contains("Release") ? "Release" : "Debug";
                var build = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/HostApp/bin", configuration, "net10.0"));
                folder = Path.Combine(Path.GetTempPath(), "hostapp-" + Guid.NewGuid().ToString("N"));
                CopyDirectory(build, folder);
                foreach (var state in new[] { "db", "logs", "keys" })
                {
                    if (Directory.Exists(Path.Combine(folder, state)))
                        Directory.Delete(Path.Combine(folder, state), true);
                }
            }
            this.Folder = folder;

            // outside servers: the face API is reachable but fails every call, the IoT API is down, the cloud MQTT broker is up
            var cloudPort = FreePort(SocketType.Stream);
            this.cloudBroker = new MQTTnet.Server.MqttServerFactory().CreateMqttServer(new MQTTnet.Server.MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(cloudPort).Build());
            this.cloudBroker.StartAsync().Wait();
            this.faceServer.Start();
            _ = AnswerUnavailableAsync(this.faceServer);
            var faceUri = $"http://127.0.0.1:{((IPEndPoint)this.faceServer.LocalEndpoint).Port}/";
            var arguments = $"--ListenOptions:Tcp:Http={this.HttpPort} --ListenOptions:Tcp:Mqtt={this.MqttPort} --ListenOptions:Udp:Broadcast={this.UdpPort} " +
                $"--ListenOptions:Udp:RM_Reply={FreePort(SocketType.Dgram)} --ThirdCloudOptions:CommunityValidateUri={this.BaseAddress}thirdCloudApi/Communities/{{id}} " +
                $"--IBaidubceFaceApi:HttpHost={faceUri} --IBaidubceFaceApi:Endpoint={faceUri}oauth/2.0/token --IIotApi:HttpHost=http://127.0.0.1:{FreePort(SocketType.Stream)}/ " +
                $"--CloudMqttOptions:Port={cloudPort} --HttpMouse:ServerUri=ws://127.0.0.1:{FreePort(SocketType.Stream)}/ --HttpMouse:ClientUri={this.BaseAddress} " +
                $"--AutoUpgraderOptions:Address=http://127.0.0.1:{FreePort(SocketType.Stream)}/ " +
                Environment.GetEnvironmentVariable("HOSTAPP_TEST_ARGS") + " " + extraArguments;
            this.process = Process.Start(new ProcessStartInfo(Path.Combine(this.Folder, "HostApp"), arguments)
            {
                WorkingDirectory = this.Folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            })!;
            this.process.OutputDataReceived += (_, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            this.process.ErrorDataReceived += (_, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();

            using var client = new HttpClient { BaseAddress = this.BaseAddress };
            var answered = Api.EventuallyAsync(async () =>
            {
                try
                {
                    return (await client.GetAsync("adminapi/systems/version")).IsSuccessStatusCode;
                }
                catch (Exception) when (!this.process.HasExited)
                {
                    return false;
                }
            }, 60).GetAwaiter().GetResult();
            if (!answered)
                throw new InvalidOperationException("the host did not answer HTTP: " + this.Output);
        }

        /// <summary>
        /// A client with its own cookie container.
        /// </summary>
        public HttpClient CreateClient() => new(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = this.BaseAddress };

        /// <summary>
        /// A client signed in as the seeded administrator.
        /// </summary>
        public async Task<HttpClient> CreateAdminClientAsync()
        {
            var client = this.CreateClient();
            await client.OkAsync(HttpMethod.Post, "adminapi/systems", new { account = "admin", password = "123456" });
            return client;
        }

        /// <summary>
        /// Stops the host; its folder stays until this fixture is disposed, so a later host may start in it.
        /// </summary>
        public void Stop()
        {
            try
            {
                this.process.Kill(true);
                this.process.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Asks the host to stop, as SIGTERM or Ctrl+C does, and tells whether it ended within <paramref name="timeout"/>.
        /// </summary>
        public bool Terminate(TimeSpan timeout)
        {
            Process.Start("kill", $"-TERM {this.process.Id}")!.WaitForExit();
            return this.process.WaitForExit(timeout);
        }

        public void Dispose()
        {
            this.faceServer.Stop();
            this.cloudBroker.Dispose();
            this.Stop();
            if (this.ownsFolder)
            {
                Directory.Delete(this.Folder, true);
            }
        }

        /// <summary>
        /// Answers every request with 503, as an outside server that is up but failing.
        /// </summary>
        private static async Task AnswerUnavailableAsync(TcpListener listener)
        {
            while (true)
            {
                using var socket = await listener.AcceptSocketAsync();
                try
                {
                    await socket.ReceiveAsync(new byte[64 * 1024], SocketFlags.None);
                    await socket.SendAsync("HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"u8.ToArray(), SocketFlags.None);
                }
                catch (SocketException)
                {
                }
            }
        }

        private static int FreePort(SocketType socketType)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, socketType, socketType == SocketType.Stream ? ProtocolType.Tcp : ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint!).Port;
        }

        private static void CopyDirectory(string source, string target)
        {
            foreach (var dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(source, target));
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(source, target));
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
