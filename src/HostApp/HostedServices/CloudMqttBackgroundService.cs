using System;
using System.Threading;
using System.Threading.Tasks;
using Application.CloudMqtts;
using Microsoft.AspNetCore.Http;
using Application.HttpMouses;
using Microsoft.Extensions.Logging;
using Application.SysConfigs;
using Microsoft.Extensions.DependencyInjection;

namespace HostApp.HostedServices
{
    public class CloudMqttBackgroundService : Core.HostedBackgroundService
    {
        private readonly CloudMqttService mqttService;
        private readonly HttpMouseService httpMouseService;
        private readonly ILogger<CloudMqttBackgroundService> logger;

        public CloudMqttBackgroundService(
            IServiceProvider service,
            CloudMqttService mqttService,
            HttpMouseService httpMouseService,
            ILogger<CloudMqttBackgroundService> logger)
            : base(service)
        {
            this.mqttService = mqttService;
            this.httpMouseService = httpMouseService;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Domain.Models.SysConfig sys;
            using (var scope = this.CreateScopeServiceProvider())
            {
                var sysService = scope.GetService<SysConfigService>();
                sys = await sysService.GetAsync();
            }
            if (sys.UseRemoteIntercom && sys.RemoteCommunityId.IsNullOrEmpty() == false)
            {
                try
                {
                    await this.mqttService.UseCommunityIdAsync(sys.RemoteCommunityId);
                    await this.httpMouseService.EnableAsync(stoppingToken);
                }
                catch (Exception ex)
                {
                    this.logger.LogError("云端mqtt连接失败：" + ex.Message);
                }
            }
            else
            {
                this.logger.LogInformation("没有可用于云端mqtt连接的小区");
            }
        }
    }
}
