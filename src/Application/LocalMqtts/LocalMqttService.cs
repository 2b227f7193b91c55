/*
 * Publishes JSON messages from the application to connected clients through the embedded MQTT
 * server, and can drop all connections. Both PushAsync overloads first check that the message's
 * Data matches the type declared on its LocalMessageType value. They then serialize once and hand
 * each topic to PublishMessageAsync. That method only queues the injection on a TaskPipeScheduler
 * and returns immediately.
 */
using Core;
using Domain;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Server;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 本地mqtt服务
    /// </summary>
    public class LocalMqttService : ISingletonDependency
    {
        private readonly MqttServer mqttServer;
        private readonly ILogger<LocalMqttService> logger;
        private readonly TaskPipeScheduler scheduler = TaskPipeScheduler.Create(20);

        /// <summary>
        /// 本地mqtt服务
        /// </summary>
        /// <param name="mqttServer"></param>
        /// <param name="logger"></param>
        public LocalMqttService(MqttServer mqttServer, ILogger<LocalMqttService> logger)
        {
            this.mqttServer = mqttServer;
            this.logger = logger;
        }

        /// <summary>
        /// 断开所有客户端连接
        /// </summary>
        /// <returns></returns>
        public async Task DisconnectAllClientsAsync()
        {
            try
            {
                var clients = await this.mqttServer.GetClientsAsync();
                foreach (var client in clients)
                {
                    // Clients are disconnected one at a time. An exception stops the loop, skips
                    // the count log and is logged by the catch below.
                    await client.DisconnectAsync();
                }
                this.logger.LogInformation($"服务器断开了{clients.Count}个客户端连接");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "断开客户端连接异常");
            }
        }

        /// <summary>
        /// 推送mqtt消息
        /// </summary>
        /// <param name="localMqttMessage"></param>
        /// <returns></returns>
        public Task PushAsync<TLocalMqttMessage>(TLocalMqttMessage localMqttMessage) where TLocalMqttMessage : ILocalMqttMessage
        {
            CheckMessage(localMqttMessage);

            var payload = JsonTextSerializer.SerializeToUtf8Bytes(localMqttMessage);
            // Broadcast messages go to the single topic "local". Client-specific ones use
            // "local/{clientId}".
            return PublishMessageAsync("local", payload);
        }

        /// <summary>
        /// 推送主题消息
        /// </summary>
        /// <typeparam name="TLocalMqttMessage"></typeparam>
        /// <param name="localMqttMessage"></param>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public async Task PushAsync<TLocalMqttMessage>(TLocalMqttMessage localMqttMessage, params string[] clientId) where TLocalMqttMessage : ILocalMqttMessage
        {
            CheckMessage(localMqttMessage);

            var payload = JsonTextSerializer.SerializeToUtf8Bytes(localMqttMessage);
            // Distinct sends at most one copy per id. For ids ("a", "a", "b") two publishes are
            // queued, both sharing the same payload array.
            foreach (var item in clientId.Distinct())
            {
                await PublishMessageAsync($"local/{item}", payload);
            }
        }

        private static void CheckMessage<TLocalMqttMessage>(TLocalMqttMessage localMqttMessage) where TLocalMqttMessage : ILocalMqttMessage
        {
            // The expected type comes from the DataAttribute on the enum field of Type. A null
            // Data is not checked. Any Data whose runtime type is assignable to the declared type,
            // such as a subclass, passes.
            var type = localMqttMessage.Type.GetAttribute<DataAttribute>().DataType;
            if (localMqttMessage.Data != null)
            {
                var dataType = localMqttMessage.Data.GetType();
                if (type.IsAssignableFrom(dataType) == false)
                {
                    throw new Exception($"message的DataType类型应该为{type.Name}，而不是{dataType}");
                }
            }
        }

        private Task PublishMessageAsync(string topic, byte[] payload)
        {
            // Publishing runs later on the scheduler. Exceptions are caught and logged there, so
            // they never reach the PushAsync caller.
            this.scheduler.Schedule(async () =>
            {
                try
                {
                    var msg = new MqttApplicationMessage
                    {
                        Topic = topic,
                        PayloadSegment = payload
                    };
                    await mqttServer.InjectApplicationMessage(new InjectedMqttApplicationMessage(msg));
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "mqtt发布异常");
                }
            });
            // The returned task is already complete, so awaiting PushAsync waits only for
            // validation and queueing, not delivery.
            return Task.CompletedTask;
        }
    }
}
