using Application.BaiduAis;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    // 因为百度接口有访问限制
    // 所以要限制registergroup的刷新频率
    public class BaiduceNetworkBackgroundService : Core.HostedBackgroundService
    {
        private readonly BaiduceNetwork baiduceNetwork;

        public BaiduceNetworkBackgroundService(
            IServiceProvider services,
            BaiduceNetwork baiduceNetwork)
            : base(services)
        {
            this.baiduceNetwork = baiduceNetwork;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                await this.baiduceNetwork.RefreshNetworkAsync(stoppingToken);
                await Task.Delay(TimeSpan.FromMinutes(5), stoppingToken);
            }
        }
    }
}
