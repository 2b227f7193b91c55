// Stand-in for the outside servers the host calls, in one program listening on 127.0.0.1:
// the Baidu AI face API, the IoT intercom-account API and the update server on Ports:Api (5090),
// the HttpMouse tunnel server on Ports:Tunnel (5091) and the cloud MQTT broker on Ports:Mqtt (1884).
// Every setting can be given on the command line as --Section:Key=value.
using System.Net;

namespace Servers
{
    /// <summary>
    /// 外部服务替身程序
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            var apiPort = configuration.GetValue("Ports:Api", 5090);
            var tunnelPort = configuration.GetValue("Ports:Tunnel", 5091);
            var mqttPort = configuration.GetValue("Ports:Mqtt", 1884);
            builder.WebHost.ConfigureKestrel(options =>
            {
                options.Listen(IPAddress.Loopback, apiPort);
                options.Listen(IPAddress.Loopback, tunnelPort);
            });

            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var cloudBroker = new CloudBroker(configuration, app.Logger);
            await cloudBroker.StartAsync(mqttPort);

            app.UseWebSockets();
            var api = app.MapGroup("").RequireHost($"*:{apiPort}");
            new FaceApi(configuration).Map(api);
            new IotApi(configuration).Map(api);
            new UpgradeServer(configuration).Map(api);
            cloudBroker.Map(api);
            new TunnelServer(configuration, app.Logger).Map(app.MapGroup("").RequireHost($"*:{tunnelPort}"));

            await app.RunAsync();
            await cloudBroker.StopAsync();
        }
    }
}
