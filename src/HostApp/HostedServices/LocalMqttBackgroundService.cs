using Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet.Server;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    public class LocalMqttBackgroundService : HostedBackgroundService
    {
        private readonly MqttServer mqttServer;
        private readonly ILogger<LocalMqttBackgroundService> logger;
        private readonly IOptionsMonitor<MqttServerOptionsBuilder> optionsBuilder;

        public LocalMqttBackgroundService(
            IServiceProvider services,
            MqttServer mqttServer,
            ILogger<LocalMqttBackgroundService> logger,
            IOptionsMonitor<MqttServerOptionsBuilder> options)
            : base(services)
        {
            this.mqttServer = mqttServer;
            this.logger = logger;
            this.optionsBuilder = options;
        }

        protected override async Task ExecuteAsync(
            CancellationToken stoppingToken)
        {
            var options = this.optionsBuilder.CurrentValue.Build();
            await this.mqttServer.StartAsync();
            this.logger.LogInformation($"Now listening on: mqtt://{options.DefaultEndpointOptions.BoundInterNetworkAddress}:{options.DefaultEndpointOptions.Port}");
        }
    }
}
