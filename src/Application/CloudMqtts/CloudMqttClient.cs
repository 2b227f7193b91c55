/*
 * Connects this service to a cloud MQTT broker, routes each incoming message through a handler
 * pipeline and publishes replies to the request. ConnectAsync must run first: it sets the reply
 * topic, hooks the receive, connect and disconnect events, and opens the session under a client id
 * made from a persisted machine code and the caller's id. Each received payload becomes a
 * CloudMqttContext. The context passes a logging step and then the first ICloudMqttMessageHandler
 * whose CanHandle accepts it, with a NotFound fallback. A reply is published when the message is a
 * request and a response was set.
 */
using CloudModel;
using Domain;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using System.Buffers;
using System;
using System.IO;
using System.Linq;
using System.Pipelines;
using System.Text;
using System.Threading.Tasks;

namespace Application.CloudMqtts
{
    /// <summary>
    /// 云端mqtt客户端
    /// </summary>
    public class CloudMqttClient : ScopedApplicationService
    {
        /// <summary>
        /// One client instance serves the whole lifetime of the service; ConnectAsync attaches its
        /// event handlers and Dispose releases it.
        /// </summary>
        private readonly IMqttClient mqttClient = new MqttClientFactory().CreateMqttClient();
        /// <summary>
        /// 服务端协调id
        /// </summary>
        private string pubTopic;

        private readonly CloudMqttOptions options;
        private readonly ILogger<CloudMqttClient> logger;
        private readonly InvokeDelegate<CloudMqttContext> handler;

        public bool IsConnected => this.mqttClient.IsConnected;

        public CloudMqttClient(IServiceProvider serviceProvider, ILogger<CloudMqttClient> logger, IOptionsMonitor<CloudMqttOptions> options)
        {
            this.logger = logger;
            this.options = options.CurrentValue;
            // The pipeline is built once here from the handlers the provider returns at
            // construction time.
            this.handler = this.BuildHandler(serviceProvider);
        }

        /// <summary>
        /// 构建mqtt处理管道
        /// </summary>
        private InvokeDelegate<CloudMqttContext> BuildHandler(IServiceProvider appServices)
        {
            // Terminal step, reached when no registered handler takes the message: a request still
            // gets a NotFound reply carrying its Id and Action, other modes are only logged.
            var builder = new PipelineBuilder<CloudMqttContext>(appServices, (context) =>
            {
                var message = context.Message;
                this.logger.LogWarning($"未实现action为{message.Action}的处理者");

                if (message.Mode == RequestMode.Request)
                {
                    var response = new MqttResponse { Id = message.Id, Action = message.Action, Mode = message.Mode, Code = MqttCode.NotFound };
                    return this.ResponseAsync(response);
                }
                return Task.CompletedTask;
            });

            // Registered before the handlers, so the raw UTF-8 payload of every message except
            // KeepAlive is logged before dispatch.
            builder.Use(async (context, next) =>
            {
                if (context.Message.Action != MqttAction.KeepAlive)
                {
                    this.logger.LogInformation(Encoding.UTF8.GetString(context.Payload));
                }
                await next();
            });

            // Each handler becomes a conditional branch chosen by its CanHandle predicate.
            appServices.GetServices<ICloudMqttMessageHandler>().ForEach(item =>
            {
                builder.When(item.CanHandle, item.HandleAsync);
            });
            return builder.Build();
        }

        /// <summary>
        ///连接mqtt服务
        /// </summary>
        /// <param name="coId">本地服务协调id</param>
        public async Task<MqttClientConnectResultCode> ConnectAsync(string coId)
        {
            if (coId.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(coId));
            }

            if (options.Server.IsNullOrEmpty())
            {
                throw new ArgumentException(Resx.invalid_configuration.Format("CloudMqttOptions.Server"));
            }

            this.pubTopic = "pub/" + coId;
            // The event returns at once and processing runs in an async void method, so the client
            // does not wait for a message to be handled before delivering the next.
            mqttClient.ApplicationMessageReceivedAsync += e => { this.HanleMqttMessageAsync(e); return Task.CompletedTask; };
            // Subscribing inside ConnectedAsync repeats the subscriptions after every successful
            // reconnect: "sub" is shared and "sub/" plus the caller's id is specific to this
            // instance.
            mqttClient.ConnectedAsync += async e =>
            {
                try
                {
                    await this.mqttClient.SubscribeAsync("sub", MqttQualityOfServiceLevel.AtLeastOnce);
                    await this.mqttClient.SubscribeAsync("sub/" + coId, MqttQualityOfServiceLevel.AtLeastOnce);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "mqtt订阅异常");
                }
            };

            // Captured by the local Handler; once a reconnect returns NotAuthorized it stays true
            // and later disconnects are not retried.
            var stopReconnectFlag = false;
            mqttClient.DisconnectedAsync += Handler;

            async Task Handler(MqttClientDisconnectedEventArgs e)
            {
                if (this.IsDisposed)
                {
                    this.logger.LogError("已取消mqtt重连: Disposed");
                    return;
                }

                if (stopReconnectFlag)
                {
                    this.logger.LogError("已取消mqtt重连: NotAuthorized");
                    return;
                }

                try
                {
                    // Each disconnect waits 10 seconds and retries with the options of the first
                    // connect; failures are logged rather than thrown.
                    await Task.Delay(TimeSpan.FromSeconds(10));
                    this.logger.LogInformation("mqtt重连ing...");
                    var reconnectResult = await this.mqttClient.ConnectAsync(this.mqttClient.Options);
                    if (reconnectResult.ResultCode == MqttClientConnectResultCode.NotAuthorized)
                    {
                        stopReconnectFlag = true;
                        return;
                    }
                    this.logger.LogInformation(reconnectResult.ResultCode == MqttClientConnectResultCode.Success ? "mqtt重连ok." : "mqtt重连失败: " + reconnectResult.ResultCode);
                }
                catch (Exception ex)
                {
                    this.logger.LogError("mqtt重连失败: " + ex.Message);
                }
            }

            var sn = GetMachineCode();
            // The machine code never contains '/', so the first '/' in the client id separates it
            // from coId; CleanSession false asks the broker to keep session state for this id.
            var clientId = sn + "/" + coId;
            var mqttClientOptions = new MqttClientOptionsBuilder()
                .WithClientId(clientId)
                .WithCleanSession(false)
                .WithTcpServer(this.options.Server, this.options.Port)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                .WithProtocolVersion(MqttProtocolVersion.V311)
                .Build();

            var result = await mqttClient.ConnectAsync(mqttClientOptions);
            return result.ResultCode;
        }

        private static string GetMachineCode()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "machineCode.dat");
            var machineCode = File.Exists(file) ? File.ReadAllText(file, Encoding.ASCII) : null;

            // The stored code is replaced when it is missing, not exactly 16 characters or
            // contains '/'; a file holding 16 letters plus a trailing newline has length 17 and is
            // regenerated. Random.Next(97, 122) excludes its upper bound, giving letters 'a'
            // through 'y'.
            if (machineCode == null || machineCode.Length != 16 || machineCode.IndexOf('/') >= 0)
            {
                var ran = new Random();
                machineCode = new string(Enumerable.Range(0, 16).Select(i => (char)ran.Next(97, 122)).ToArray());
                File.Delete(file);
                File.WriteAllText(file, machineCode, Encoding.ASCII);
            }
            return machineCode;
        }



        private async void HanleMqttMessageAsync(MqttApplicationMessageReceivedEventArgs arg)
        {
            try
            {
                // The context constructor deserializes the payload, so malformed JSON throws here
                // and is logged by the catch below.
                var context = new CloudMqttContext(arg.ApplicationMessage.Payload.ToArray());
                await this.handler(context);

                // A reply is sent only for request mode when a handler has set Response.
                if (context.Message.Mode == RequestMode.Request && context.Response is not null)
                {
                    await this.ResponseAsync(context.Response);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "mqtt处理消息异常");
            }
        }

        private Task ResponseAsync(MqttResponse response)
        {
            // Serializing with the runtime type keeps properties of derived response classes in
            // the JSON.
            var payload = JsonTextSerializer.SerializeToUtf8Bytes(response, response.GetType());
            var message = new MqttApplicationMessage
            {
                Topic = pubTopic,
                PayloadSegment = payload
            };

            return this.mqttClient.PublishAsync(message);
        }

        protected override void Dispose(bool disposing)
        {
            this.mqttClient.Dispose();
        }
    }

    /// <summary>
    /// 云端mqtt上下文
    /// </summary>
    public class CloudMqttContext
    {
        /// <summary>
        /// 数据包
        /// </summary>
        public byte[] Payload { get; }

        /// <summary>
        /// 请求消息
        /// </summary>
        public MqttMessage Message { get; }

        /// <summary>
        /// 响应消息
        /// </summary>
        public MqttResponse? Response { get; set; }

        /// <summary>
        /// The raw bytes are kept for logging, and Message is deserialized eagerly so pipeline
        /// predicates can read Action and Mode.
        /// </summary>
        public CloudMqttContext(byte[] payload)
        {
            this.Payload = payload;
            this.Message = JsonTextSerializer.Deserialize<MqttMessage>(payload)!;
        }
    }
}
