/*
 * Publishes API events by injecting them into the in-process MQTT server as application messages,
 * so clients subscribed to the channel topic receive them. The ChannelApiEvent overload unpacks
 * channel and event and defers to the main overload. The main overload serializes the event,
 * builds and injects the message, and logs the result.
 */
using Core;
using MQTTnet;
using MQTTnet.Server;
using Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Application.ApiEvents
{
    /// <summary>
    /// mqtt的Api事件发布者
    /// </summary>
    public class MqttApiEventPublisher : IApiEventPublisher, IScopedDependency
    {
        private readonly MqttServer mqttServer;
        private readonly ILogger<MqttApiEventPublisher> logger;

        /// <summary>
        /// mqtt的Api事件发布者
        /// </summary>
        /// <param name="mqttServer"></param>
        /// <param name="logger"></param>
        public MqttApiEventPublisher(
            MqttServer mqttServer,
            ILogger<MqttApiEventPublisher> logger)
        {
            this.mqttServer = mqttServer;
            this.logger = logger;
        }

        /// <summary>
        /// 发布事件
        /// </summary>
        /// <param name="apiEventMessage"></param>
        /// <returns></returns>
        public Task PulishAsync(ChannelApiEvent apiEventMessage)
        {
            // A null apiEventMessage throws here, before the guarded overload is reached.
            return this.PulishAsync(apiEventMessage.Channel, apiEventMessage.ApiEvent);
        }


        /// <summary>
        /// 发布事件
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="apiEvent"></param>
        /// <returns></returns>
        public async Task PulishAsync(string channel, IApiEvent apiEvent)
        {
            try
            {
                // Serializes by the runtime type instead of IApiEvent, so every property of the
                // concrete event class ends up in the JSON payload.
                var payload = JsonTextSerializer.SerializeToUtf8Bytes(apiEvent, apiEvent.GetType());
                var message = new MqttApplicationMessage
                {
                    Topic = channel,
                    PayloadSegment = payload
                };

                // The message is injected as if the broker itself published it, with the channel
                // string used unchanged as the topic.
                await this.mqttServer.InjectApplicationMessage(new InjectedMqttApplicationMessage(message));
                this.logger.LogInformation($"publish event to {channel} ok.");
            }
            catch (Exception ex)
            {
                // Errors from serialization or injection are logged and not rethrown, so the
                // returned task completes normally even when nothing was published.
                this.logger.LogError(ex, "mqtt发布异常");
            }
        }
    }
}
