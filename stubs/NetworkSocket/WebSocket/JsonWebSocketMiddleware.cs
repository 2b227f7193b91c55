// Stand-in for NetworkSocket's JSON WebSocket middleware (not served by any registry): RFC 6455 handshake,
// then text frames of JSON packets {api, fromClient, id, state, body} dispatched by name to the [Api] methods.
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using NetworkSocket.Core;

namespace NetworkSocket.WebSocket
{
    /// <summary>
    /// 表示JsonWebSocket中间件
    /// </summary>
    public class JsonWebSocketMiddleware : IMiddleware
    {
        private readonly Dictionary<string, ApiAction> apis = new(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// 获取或设置Api服务的提供者
        /// </summary>
        public IDependencyResolver DependencyResolver { get; set; }

        /// <summary>
        /// 从已加载的程序集查找所有Api服务的[Api]方法
        /// </summary>
        public JsonWebSocketMiddleware()
        {
            var assemblyName = typeof(JsonWebSocketMiddleware).Assembly.GetName().Name;
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(item => item.GetReferencedAssemblies().Any(name => name.Name == assemblyName))
                .SelectMany(item => item.GetTypes())
                .Where(item => item.IsAbstract == false && typeof(JsonWebSocketApiService).IsAssignableFrom(item))
                .SelectMany(item => item.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));

            foreach (var method in methods)
            {
                var api = method.GetCustomAttribute<ApiAttribute>();
                if (api != null)
                {
                    var name = api.Name ?? (method.Name.EndsWith("Async") ? method.Name[..^5] : method.Name);
                    this.apis[name] = new ApiAction(name, method);
                }
            }
        }

        /// <summary>
        /// 握手后接收请求，直到连接关闭
        /// </summary>
        public async Task InvokeAsync(IContenxt context)
        {
            var key = await ReadHandshakeKeyAsync(context.Stream);
            if (key == null)
            {
                return;
            }

            var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var response = $"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n";
            await context.Stream.WriteAsync(Encoding.ASCII.GetBytes(response));

            var webSocket = System.Net.WebSockets.WebSocket.CreateFromStream(context.Stream, true, null, Timeout.InfiniteTimeSpan);
            var session = new JsonWebSocketSession(webSocket);
            context.Wrapper = session;

            var buffer = new byte[8 * 1024];
            using var message = new MemoryStream();
            while (true)
            {
                var result = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return;
                }

                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        await this.OnRequestAsync(session, context, message.ToArray());
                    }
                    message.SetLength(0);
                }
            }
        }

        /// <summary>
        /// 读取http升级请求，返回Sec-WebSocket-Key，不是websocket请求时返回null
        /// </summary>
        private static async Task<string> ReadHandshakeKeyAsync(Stream stream)
        {
            var header = new MemoryStream();
            var one = new byte[1];
            for (var last4 = 0; last4 != 0x0D0A0D0A && header.Length < 8 * 1024; last4 = (last4 << 8) | one[0])
            {
                if (await stream.ReadAsync(one) == 0)
                {
                    return null;
                }
                header.WriteByte(one[0]);
            }

            var lines = Encoding.ASCII.GetString(header.ToArray()).Split("\r\n");
            return lines[0].StartsWith("GET ") == false ? null : lines
                .Select(item => item.Split(':', 2))
                .Where(item => item.Length == 2 && item[0].Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase))
                .Select(item => item[1].Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// 执行请求的Api，有返回值时回复结果，异常时回复state为false的异常信息
        /// </summary>
        private async Task OnRequestAsync(JsonWebSocketSession session, IContenxt context, byte[] json)
        {
            JsonPacket packet;
            try
            {
                packet = JsonSerializer.Deserialize<JsonPacket>(json, JsonPacket.Options);
            }
            catch (JsonException)
            {
                return;
            }

            try
            {
                if (this.apis.TryGetValue(packet.api ?? string.Empty, out var action) == false)
                {
                    throw new ArgumentException($"Api {packet.api} 不存在");
                }

                var parameters = action.Method.GetParameters();
                if (packet.body is not JsonElement { ValueKind: JsonValueKind.Array } body)
                {
                    throw new ArgumentException("body参数必须为数组");
                }
                if (body.GetArrayLength() != parameters.Length)
                {
                    throw new ArgumentException("body参数数量不正确");
                }

                var args = parameters.Select((item, i) => ConvertArgument(body[i], item.ParameterType)).ToArray();
                var service = (JsonWebSocketApiService)this.DependencyResolver.GetService(action.Method.DeclaringType);
                packet.body = service.Execute(new ActionContext(session, context.AllSessions, action), args);
                if (action.Method.ReturnType == typeof(void))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                packet.state = false;
                packet.body = ex.Message;
            }
            await session.SendAsync(packet);
        }

        /// <summary>
        /// 转换参数，枚举可以是数值或名称（不区分大小写）
        /// </summary>
        private static object ConvertArgument(JsonElement value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText(), true);
            }
            return value.Deserialize(type, JsonPacket.Options);
        }
    }
}
