/*
 * Starts the reader as a generic host after killing every other process with the same name, so
 * only one instance holds the devices and the WebSocket port. Every service is a singleton: the
 * camera, ID card and fingerprint services are shared by the WebSocket plug and controller, which
 * switch their Enable flags, and by the hosted services that poll them. NETLHFingerprintService is
 * the registered fingerprint implementation.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ReaderApp.Applications;
using ReaderApp.WebSockets;
using ReaderService.HostedServices;

namespace ReaderApp
{
    class Program
    {
        public static void Main(string[] args)
        {
            // 目前进程
            var current = Process.GetCurrentProcess();

            // 关闭其他同名进程，确保同一时间段，只有一个实例在运行
            foreach (var process in Process.GetProcessesByName(current.ProcessName))
            {
                // Skips its own process, since killing it would end startup.
                if (process.Id != current.Id)
                {
                    process.Kill();
                }
            }

            // 使非unicode编码可用
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .UseBinPathEnvironment()
                .ConfigureServices((hosting, services) =>
                {
                    services.AddSingleton<CameraService>();
                    services.AddSingleton<IdCardService>();
                    services.AddSingleton<IFingerprintService, NETLHFingerprintService>();
                    services.AddSingleton<WebScoketPlug>();
                    services.AddSingleton<WebSocketListener>();
                    services.AddSingleton<WebSocketController>();
                    services.AddHostedService<WebSocketHostedService>();
                    services.AddHostedService<CameraHostedService>();
                    services.AddHostedService<IdCardSHostedService>();
                    services.AddHostedService<FingerprintHostedService>();
                });
        }
    }
}
