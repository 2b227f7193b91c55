/*
 * Starts the Servers process from its build output with free loopback ports for its API, tunnel
 * and MQTT broker and a temporary package folder. It waits until the API answers, then starts a
 * host whose settings point at those ports. Tests of the outside collection share one instance:
 * they reach the servers through Api and the host through Host. They call BindAsync before relying
 * on the community binding, which Bound and a semaphore keep to one bind until a test clears the
 * flag. Dispose stops the host first, then the servers, then deletes the package folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// Starts the built outside-server stand-ins (stubs/Servers) on free loopback ports, then a host pointed at them.
    /// </summary>
    public sealed class OutsideServersFixture : IDisposable
    {
        /// <summary>
        /// The community the tests bind; the host's own U4 sample hands out the IoT authorization "Basic xxxx".
        /// </summary>
        public const string CommunityId = "co1";
        /// <summary>
        /// Given to the Servers process as its IoT authorization; tests compare it with what the
        /// host reads back and send it on IoT account queries.
        /// </summary>
        public const string IotAuthorization = "Basic xxxx";

        private readonly Process servers;
        /// <summary>
        /// Lets one BindAsync run at a time, so concurrent callers bind once.
        /// </summary>
        private readonly SemaphoreSlim bindLock = new(1, 1);

        public int ApiPort { get; } = FreePort();
        public int TunnelPort { get; } = FreePort();
        public int MqttPort { get; } = FreePort();
        /// <summary>
        /// Created at construction and deleted on Dispose; the servers get it as their upgrade
        /// folder.
        /// </summary>
        public string Packages { get; } = Directory.CreateTempSubdirectory("packages-").FullName;
        public HttpClient Api { get; }
        public HostFixture Host { get; }
        /// <summary>
        /// Set by BindAsync and cleared by a test that unbinds, so the next BindAsync binds again.
        /// </summary>
        public bool Bound { get; set; }

        public OutsideServersFixture()
        {
            // One package file, dated three days back, is placed in the folder before the servers
            // start.
            File.WriteAllText(Path.Combine(this.Packages, "HostApp_9.0.0.exe"), "installer");
            File.SetLastWriteTimeUtc(Path.Combine(this.Packages, "HostApp_9.0.0.exe"), DateTime.UtcNow.AddDays(-3));

            // The configuration is read from this assembly's path, so the servers binary of the
            // same build configuration is started.
            var configuration = typeof(OutsideServersFixture).Assembly.Location.Contains("Release") ? "Release" : "Debug";
            var exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Servers/bin", configuration, "net10.0/Servers"));
            var arguments = new[] { $"--Ports:Api={this.ApiPort}", $"--Ports:Tunnel={this.TunnelPort}", $"--Ports:Mqtt={this.MqttPort}", $"--Upgrade:Folder={this.Packages}", $"--Iot:Authorization={IotAuthorization}", "--Cloud:TimeoutSeconds=5" };
            this.servers = Process.Start(new ProcessStartInfo(exe, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
            // Empty handlers with BeginOutputReadLine drain the redirected output, so the child
            // never blocks on a full pipe.
            this.servers.OutputDataReceived += (_, _) => { };
            this.servers.ErrorDataReceived += (_, _) => { };
            this.servers.BeginOutputReadLine();
            this.servers.BeginErrorReadLine();

            this.Api = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{this.ApiPort}/") };
            // The host is started only after polling the servers' upgrade endpoint, since the
            // host's settings point at them.
            HostApp.Tests.Api.EventuallyAsync(() => Task.FromResult(this.ServersAnswer()), 60).GetAwaiter().GetResult();
            // The shared host uses tunnel client id t1, which tests reach through the /t1/ path on
            // the tunnel port.
            this.Host = HostFixture.StartWith(this.HostArguments("t1"));
        }

        /// <summary>
        /// The host's settings for the stand-ins, with the tunnel client id.
        /// </summary>
        public string HostArguments(string tunnelClientId) =>
            $"--IBaidubceFaceApi:HttpHost=http://127.0.0.1:{this.ApiPort}/ --IBaidubceFaceApi:Endpoint=http://127.0.0.1:{this.ApiPort}/oauth/2.0/token " +
            $"--IIotApi:HttpHost=http://127.0.0.1:{this.ApiPort}/ --CloudMqttOptions:Port={this.MqttPort} " +
            $"--HttpMouse:ServerUri=ws://127.0.0.1:{this.TunnelPort}/ --HttpMouse:ClientId={tunnelClientId} " +
            $"--AutoUpgraderOptions:Enable=true --AutoUpgraderOptions:Address=http://127.0.0.1:{this.ApiPort}/upgrade/latest";

        /// <summary>
        /// Binds the host to <see cref="CommunityId"/> (A3) once, and waits until it answers cloud commands.
        /// </summary>
        public async Task BindAsync(HttpClient admin)
        {
            await this.bindLock.WaitAsync();
            try
            {
                // Returns at once when already bound, without asking the servers again.
                if (this.Bound)
                    return;
                // A PUT with the community id binds the host to it.
                await admin.OkAsync(HttpMethod.Put, $"adminapi/sysconfigs/ThirdCloudCommunities/{CommunityId}");
                // Each try is one Version command through the servers; the loop stops at the first
                // OK answer or after three tries.
                for (var i = 0; i < 3 && (await this.Api.PostAsync($"cloud/{CommunityId}/Version", null)).StatusCode != HttpStatusCode.OK; i++)
                {
                }
                this.Bound = true;
            }
            finally
            {
                // Released in finally, so a failing bind does not leave later callers waiting.
                this.bindLock.Release();
            }
        }

        /// <summary>
        /// Sends a cloud command to the bound community through the stand-in broker and returns the host's answer.
        /// </summary>
        public async Task<JsonElement> CloudAsync(string action, object? data = null)
        {
            // Null data sends no body; otherwise data goes as JSON.
            var response = await this.Api.PostAsync($"cloud/{CommunityId}/{action}", data == null ? null : JsonContent.Create(data));
            // Any status other than OK fails the calling test here.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        public void Dispose()
        {
            this.Host.Dispose();
            try
            {
                // Kill(true) ends the whole process tree; an InvalidOperationException from Kill
                // or the wait is ignored.
                this.servers.Kill(true);
                this.servers.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            // Deleted only after the servers are gone, since they were given this folder.
            Directory.Delete(this.Packages, true);
        }

        private bool ServersAnswer()
        {
            try
            {
                // Blocks on the request; a failure while the servers still run counts as not yet
                // answering, but once they have exited the exception escapes.
                return this.Api.GetAsync("upgrade/latest").Result.IsSuccessStatusCode;
            }
            catch (Exception) when (!this.servers.HasExited)
            {
                return false;
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port; the socket closes on return, so
            // the port is not reserved when it is used later.
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint!).Port;
        }
    }

    [CollectionDefinition("outside")]
    public class OutsideServersCollection : ICollectionFixture<OutsideServersFixture>
    {
    }
}
