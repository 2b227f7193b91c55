/*
 * Holds one cloud MQTT client at a time for a community id. UseCommunityIdAsync replaces the
 * current client under an async lock, creating the client from a fresh service scope. Dispose
 * releases that scope. IsConnected reports the state of the client created most recently.
 */
using Core;
using Domain;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MQTTnet;
using System;
using System.Threading.Tasks;

namespace Application.CloudMqtts
{
    /// <summary>
    /// 云端Mqtt服务
    /// </summary>
    public class CloudMqttService : ApplicationService, ISingletonDependency
    {
        private readonly AsyncRoot asyncRoot = new AsyncRoot();
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<CloudMqttService> logger;
        private CloudMqttClient? mqttClient;
        private IServiceScope? mqttClientScope;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected => this.mqttClient != null && this.mqttClient.IsConnected;

        /// <summary>
        /// 云端mqtt服务
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="logger"></param>
        public CloudMqttService(IServiceProvider serviceProvider, ILogger<CloudMqttService> logger)
        {
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        /// <summary>
        /// 连接到指定小区
        /// </summary>
        /// <param name="coId"></param>
        /// <returns></returns>
        public async Task UseCommunityIdAsync(string? coId)
        {
            // The lock serializes calls, so two switches cannot dispose and create scopes at the
            // same time.
            using (await this.asyncRoot.LockAsync())
            {
                // The previous scope is disposed before any new connection is made, so a null or
                // empty id only releases the old scope.
                this.mqttClientScope?.Dispose();
                if (coId.IsNullOrEmpty() == false)
                {
                    this.mqttClientScope = this.serviceProvider.CreateScope();
                    this.mqttClient = this.mqttClientScope.ServiceProvider.GetService<CloudMqttClient>();
                    var code = await this.mqttClient.ConnectAsync(coId);
                    // A bad-credentials result is reported as an ArgumentException whose message
                    // says the community id is already in use; other result codes are not checked
                    // here.
                    if (code == MqttClientConnectResultCode.BadUserNameOrPassword)
                    {
                        throw new ArgumentException(Resx.thirdcloud_coid_has_used);
                    }
                    this.logger.LogInformation($"云端mqtt连接小区成功：{coId}");
                }
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            this.mqttClientScope?.Dispose();
        }
    }
}
