/*
 * At startup, clears V1 components out of this host's way. It kills any other process listening on
 * the configured MQTT port, then the other listener on the HTTP port, and stops the named IIS
 * site. Last, it runs the V1 service program with an uninstall argument. All three steps run one
 * after another before StartAsync returns, including the wait for the uninstaller to exit.
 */
using Application;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Web.Administration;
using Application.IpHelpers;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Application.V1Migrations;

namespace HostApp.HostedServices
{
    /// <summary>
    /// 卸载v1相关进程
    /// </summary>
    public class V1UninstallHostedService : HostedService
    {
        private readonly ILogger<V1UninstallHostedService> logger;
        private readonly V1Options v1Options;
        private readonly IOptionsMonitor<ListenOptions> listenOptions;

        /// <summary>
        /// V1卸载服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="logger"></param>
        /// <param name="v1Options"></param>
        /// <param name="listenOptions"></param>
        public V1UninstallHostedService(
            IServiceProvider services,
            ILogger<V1UninstallHostedService> logger,
            IOptionsMonitor<V1Options> v1Options,
            IOptionsMonitor<ListenOptions> listenOptions)
            : base(services)
        {
            this.logger = logger;
            // V1 options are read once here.
            this.v1Options = v1Options.CurrentValue;
            // The monitor itself is kept, so each step reads the ports as they are when it runs.
            this.listenOptions = listenOptions;
        }

        /// <summary>
        /// 卸载80和mqtt服务
        /// </summary>
        /// <param name="stoppingToken"></param>
        /// <returns></returns>
        protected override Task StartAsync(CancellationToken stoppingToken)
        {
            // Each step returns early when its target is not found, so on a machine without V1 all
            // three do nothing.
            this.KillMqttService();
            this.Uninstall5kWebSite();
            this.Uninstall5kService();

            return Task.CompletedTask;
        }

        /// <summary>
        /// 卸载V1服务
        /// 如果存在V1服务，则卸载
        /// </summary>
        private void Uninstall5kService()
        {
            var serviceName = this.v1Options.ServiceName;
            // Only the first process matching the configured service name is handled.
            var process = Process.GetProcessesByName(serviceName).FirstOrDefault();
            if (process == null)
            {
                return;
            }

            // The uninstaller is the running service's own program, taken from its main module's
            // path.
            var filename = process.MainModule!.FileName;
            var si = new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = filename,
                Arguments = "uninstall",
                UseShellExecute = false
            };
            // Blocks until the uninstall process exits.
            Process.Start(si)!.WaitForExit();
            this.logger.LogInformation($"已成功卸载服务：{serviceName}");
        }

        /// <summary>
        /// 卸载已经安装的IIS
        /// </summary>
        private void Uninstall5kWebSite()
        {
            // Only a listener on the HTTP port that belongs to another process leads to the kill
            // and the IIS step; with no such listener the site is left alone.
            var httpPort = this.listenOptions.CurrentValue.Tcp.Http;
            var httpPortItem = IpHlpApi.GetTcpTable().Where(item => item.State == TcpState.Listen && item.LocalPort == httpPort).FirstOrDefault();
            if (httpPortItem == null)
            {
                return;
            }
            // This host's own listener is never killed.
            if (Process.GetCurrentProcess().Id == httpPortItem.OwningPid)
            {
                return;
            }
            // The listener is killed before the site is stopped, even when IIS turns out to be
            // missing.
            httpPortItem.Kill();

            try
            {
                var webSiteName = this.v1Options.WebSiteName;
                using var serverManager = new ServerManager();
                // Site names are compared ignoring case; stopping the site is saved with
                // CommitChanges.
                var site = serverManager.Sites.Where(x => string.Equals(x.Name, webSiteName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (site != null)
                {
                    site.Stop();
                    serverManager.CommitChanges();
                    this.logger.LogInformation($"已成功停止IIS站点：{webSiteName}");
                }
            }
            catch (Exception)
            {
                // Any exception here is logged as IIS not being installed, whatever its actual
                // cause.
                this.logger.LogInformation($"本机没有安装IIS");
            }
        }

        /// <summary>
        /// 卸载已经安装mqtt.exe
        /// </summary>
        private void KillMqttService()
        {
            var port = this.listenOptions.CurrentValue.Tcp.Mqtt;
            var usedPortItem = IpHlpApi.GetTcpTable().Where(item => item.State == TcpState.Listen && item.LocalPort == port).FirstOrDefault();
            if (usedPortItem == null)
            {
                return;
            }
            // As with HTTP, a port already held by this host is left alone.
            if (Process.GetCurrentProcess().Id == usedPortItem.OwningPid)
            {
                return;
            }

            usedPortItem.Kill();
            // The logged number is the port, not the killed process's id.
            this.logger.LogInformation($"已结束占用mqtt端口的进程{usedPortItem.LocalPort}");
        }
    }
}
