// Stand-in for the cloud MQTT broker that CloudMqttClient connects to (CloudMqttOptions 127.0.0.1:1884), with a way
// to send it a cloud command:
//   POST /cloud/{communityId}/{action}   body: the request's JSON data (may be empty)
// The host connects with client id "<machine code>/<community id>" (no user name or password), subscribes "sub" and
// "sub/<community id>" and answers on "pub/<community id>". The route publishes {id, action, mode: Request, data}
// (CloudModel.MqttRequest, action by name or number: an unknown number reaches the host as such) to
// "sub/<community id>", waits up to Cloud:TimeoutSeconds (10) for the answer with the same id on
// "pub/<community id>", prints it and returns it as is. No client holding the community: 404; no answer in time: 504.
// Connection rule: a community id already held by a connected client with another machine code is refused with
// BadUserNameOrPassword (the host reports it as "community id already used").
using System.Buffers;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using CloudModel;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace Servers
{
    /// <summary>
    /// 云端mqtt服务器替身
    /// </summary>
    public class CloudBroker
    {
        private static readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);
        private readonly ConcurrentDictionary<string, TaskCompletionSource<byte[]>> replies = new();
        private readonly TimeSpan timeout;
        private readonly ILogger logger;
        private MqttServer? server;

        /// <summary>
        /// 云端mqtt服务器替身
        /// </summary>
        public CloudBroker(IConfiguration configuration, ILogger logger)
        {
            this.timeout = TimeSpan.FromSeconds(configuration.GetValue("Cloud:TimeoutSeconds", 10));
            this.logger = logger;
        }

        /// <summary>
        /// 在127.0.0.1的指定端口启动mqtt服务
        /// </summary>
        public async Task StartAsync(int port)
        {
            var options = new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.IPv6Loopback)
                .WithDefaultEndpointPort(port)
                .Build();
            this.server = new MqttServerFactory().CreateMqttServer(options);
            this.server.ValidatingConnectionAsync += this.ValidateConnectionAsync;
            this.server.InterceptingPublishAsync += this.InterceptPublishAsync;
            await this.server.StartAsync();
        }

        /// <summary>
        /// 停止mqtt服务
        /// </summary>
        public Task StopAsync()
        {
            return this.server?.StopAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// 注册发送命令的路由
        /// </summary>
        public void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/cloud/{communityId}/{action}", this.SendAsync);
        }

        /// <summary>
        /// 同一小区id只能被一个机器使用
        /// </summary>
        private async Task ValidateConnectionAsync(ValidatingConnectionEventArgs e)
        {
            var coId = GetCommunityId(e.ClientId);
            var clients = await this.server!.GetClientsAsync();
            if (coId != null && clients.Any(item => GetCommunityId(item.Id) == coId && item.Id != e.ClientId))
            {
                e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
            }
            this.logger.LogInformation("cloud mqtt: {ClientId} connecting: {ReasonCode}", e.ClientId, e.ReasonCode);
        }

        /// <summary>
        /// 收到主机在pub/{小区id}上的响应
        /// </summary>
        private Task InterceptPublishAsync(InterceptingPublishEventArgs e)
        {
            if (e.ApplicationMessage.Topic.StartsWith("pub/"))
            {
                var payload = e.ApplicationMessage.Payload.ToArray();
                this.logger.LogInformation("cloud mqtt: {Topic} <- {Payload}", e.ApplicationMessage.Topic, Encoding.UTF8.GetString(payload));
                var id = JsonSerializer.Deserialize<MqttMessage>(payload, jsonOptions)?.Id;
                if (id != null && this.replies.TryRemove(id, out var reply))
                {
                    reply.TrySetResult(payload);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 向小区发送命令并返回其响应
        /// </summary>
        private async Task<IResult> SendAsync(string communityId, string action, HttpRequest request)
        {
            if (Enum.TryParse<MqttAction>(action, true, out var mqttAction) == false)
            {
                return Results.BadRequest($"unknown action {action}");
            }
            JsonElement? data;
            try
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                data = body.Trim().Length == 0 ? null : JsonDocument.Parse(body).RootElement;
            }
            catch (JsonException ex)
            {
                return Results.BadRequest($"data is not JSON: {ex.Message}");
            }
            var clients = await this.server!.GetClientsAsync();
            if (clients.Any(item => GetCommunityId(item.Id) == communityId) == false)
            {
                return Results.NotFound($"no client holds community {communityId}");
            }

            var message = new MqttRequest<JsonElement?>
            {
                Id = Guid.NewGuid().ToString("N"),
                Action = mqttAction,
                Mode = RequestMode.Request,
                Data = data
            };
            var payload = JsonSerializer.SerializeToUtf8Bytes(message, jsonOptions);
            var reply = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            this.replies[message.Id] = reply;
            try
            {
                var applicationMessage = new MqttApplicationMessageBuilder()
                    .WithTopic("sub/" + communityId)
                    .WithPayload(payload)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                    .Build();
                this.logger.LogInformation("cloud mqtt: sub/{CommunityId} -> {Payload}", communityId, Encoding.UTF8.GetString(payload));
                await this.server.InjectApplicationMessage(new InjectedMqttApplicationMessage(applicationMessage) { SenderClientId = "cloud" });
                return Results.Bytes(await reply.Task.WaitAsync(this.timeout), "application/json");
            }
            catch (TimeoutException)
            {
                return Results.Problem($"no reply within {this.timeout.TotalSeconds} s", statusCode: 504);
            }
            finally
            {
                this.replies.TryRemove(message.Id, out _);
            }
        }

        /// <summary>
        /// 从客户端id"机器码/小区id"取小区id
        /// </summary>
        private static string? GetCommunityId(string clientId)
        {
            var index = clientId.IndexOf('/');
            return index < 0 ? null : clientId[(index + 1)..];
        }
    }
}
