// Stand-in for the HttpMouse tunnel server end (the client is stubs/HttpMouse.Client; wire protocol in the top
// comment of its HttpMouseClient.cs). On Ports:Tunnel (5091):
//   ws://127.0.0.1:5091/               the client's WebSocket, headers HttpMouse-ServerKey (must equal
//                                      Tunnel:ServerKey, default empty = no key) and HttpMouse-ClientId;
//                                      wrong key 401, no client id 400, client id already connected 409
//   http://127.0.0.1:5091/{clientId}/… any request is relayed through that client's tunnel as path "/…" (with the
//                                      query) and the client's answer is returned; no such client 404,
//                                      no answer in Tunnel:TimeoutSeconds (100) 504, tunnel lost meanwhile 502.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text.Json;

namespace Servers
{
    /// <summary>
    /// HttpMouse隧道服务端替身
    /// </summary>
    public class TunnelServer
    {
        private static readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);
        private static readonly HashSet<string> droppedHeaders = new(StringComparer.OrdinalIgnoreCase)
        {
            "Connection", "Keep-Alive", "Transfer-Encoding", "Upgrade", "TE", "Trailer", "Proxy-Connection", "Content-Length"
        };

        private readonly ConcurrentDictionary<string, Tunnel> tunnels = new();
        private readonly string serverKey;
        private readonly TimeSpan timeout;
        private readonly ILogger logger;

        /// <summary>
        /// HttpMouse隧道服务端替身
        /// </summary>
        public TunnelServer(IConfiguration configuration, ILogger logger)
        {
            this.serverKey = configuration["Tunnel:ServerKey"] ?? string.Empty;
            this.timeout = TimeSpan.FromSeconds(configuration.GetValue("Tunnel:TimeoutSeconds", 100));
            this.logger = logger;
        }

        /// <summary>
        /// 注册路由
        /// </summary>
        public void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.Map("/", (Delegate)this.AcceptAsync);
            endpoints.Map("/{clientId}/{**path}", this.RelayAsync);
        }

        /// <summary>
        /// 接受客户端的WebSocket连接，直到其关闭
        /// </summary>
        private async Task<IResult> AcceptAsync(HttpContext context)
        {
            var clientId = context.Request.Headers["HttpMouse-ClientId"].ToString();
            if (context.WebSockets.IsWebSocketRequest == false || clientId.Length == 0)
            {
                return Results.BadRequest("WebSocket with header HttpMouse-ClientId expected");
            }
            if (context.Request.Headers["HttpMouse-ServerKey"].ToString() != this.serverKey)
            {
                return Results.Unauthorized();
            }

            var tunnel = new Tunnel();
            if (this.tunnels.TryAdd(clientId, tunnel) == false)
            {
                return Results.Conflict($"client {clientId} already connected");
            }
            try
            {
                tunnel.WebSocket = await context.WebSockets.AcceptWebSocketAsync();
                this.logger.LogInformation("tunnel: client {ClientId} connected", clientId);
                await tunnel.ReceiveAsync(context.RequestAborted);
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
            }
            finally
            {
                this.tunnels.TryRemove(new(clientId, tunnel));
                tunnel.Close();
                this.logger.LogInformation("tunnel: client {ClientId} disconnected", clientId);
            }
            return Results.Empty;
        }

        /// <summary>
        /// 经隧道转发一个http请求
        /// </summary>
        private async Task RelayAsync(HttpContext context, string clientId)
        {
            if (this.tunnels.TryGetValue(clientId, out var tunnel) == false)
            {
                await Results.NotFound($"client {clientId} not connected").ExecuteAsync(context);
                return;
            }

            var request = context.Request;
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body, context.RequestAborted);
            var path = new PathString(request.Path.Value![(clientId.Length + 1)..]);
            var tunnelRequest = new TunnelRequest(
                Guid.NewGuid().ToString("N"),
                request.Method,
                (path.HasValue ? path.ToUriComponent() : "/") + request.QueryString,
                request.Headers.ToDictionary(item => item.Key, item => item.Value.ToArray()),
                body.Length == 0 ? null : Convert.ToBase64String(body.ToArray()));

            TunnelResponse response;
            try
            {
                response = await tunnel.SendAsync(tunnelRequest, this.timeout, context.RequestAborted);
            }
            catch (TimeoutException)
            {
                await Results.Problem("no answer through the tunnel", statusCode: 504).ExecuteAsync(context);
                return;
            }
            catch (WebSocketException ex)
            {
                await Results.Problem(ex.Message, statusCode: 502).ExecuteAsync(context);
                return;
            }

            context.Response.StatusCode = response.Status;
            foreach (var header in response.Headers.Where(item => droppedHeaders.Contains(item.Key) == false))
            {
                context.Response.Headers[header.Key] = header.Value;
            }
            if (response.Body != null)
            {
                await context.Response.Body.WriteAsync(Convert.FromBase64String(response.Body));
            }
        }

        /// <summary>
        /// 隧道里的一个http请求
        /// </summary>
        private record TunnelRequest(string Id, string Method, string Path, Dictionary<string, string?[]> Headers, string? Body);

        /// <summary>
        /// 隧道里的一个http响应
        /// </summary>
        private record TunnelResponse(string Id, int Status, Dictionary<string, string[]> Headers, string? Body);

        /// <summary>
        /// 一个客户端的隧道
        /// </summary>
        private sealed class Tunnel
        {
            private readonly ConcurrentDictionary<string, TaskCompletionSource<TunnelResponse>> pending = new();
            private readonly SemaphoreSlim sendLock = new(1, 1);

            public WebSocket WebSocket { get; set; } = default!;

            /// <summary>
            /// 发送请求并在超时前等待客户端的响应
            /// </summary>
            public async Task<TunnelResponse> SendAsync(TunnelRequest request, TimeSpan timeout, CancellationToken cancellationToken)
            {
                var answer = new TaskCompletionSource<TunnelResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
                this.pending[request.Id] = answer;
                try
                {
                    await this.sendLock.WaitAsync(cancellationToken);
                    try
                    {
                        await this.WebSocket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(request, jsonOptions), WebSocketMessageType.Text, true, cancellationToken);
                    }
                    finally
                    {
                        this.sendLock.Release();
                    }
                    return await answer.Task.WaitAsync(timeout, cancellationToken);
                }
                finally
                {
                    this.pending.TryRemove(request.Id, out _);
                }
            }

            /// <summary>
            /// 接收客户端的响应，直到连接关闭
            /// </summary>
            public async Task ReceiveAsync(CancellationToken cancellationToken)
            {
                var buffer = new byte[16 * 1024];
                using var message = new MemoryStream();
                while (true)
                {
                    var result = await this.WebSocket.ReceiveAsync(buffer, cancellationToken);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await this.WebSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancellationToken);
                        return;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        var response = JsonSerializer.Deserialize<TunnelResponse>(message.ToArray(), jsonOptions)!;
                        message.SetLength(0);
                        if (this.pending.TryRemove(response.Id, out var answer))
                        {
                            answer.TrySetResult(response);
                        }
                    }
                }
            }

            /// <summary>
            /// 隧道关闭，等待中的请求失败
            /// </summary>
            public void Close()
            {
                foreach (var answer in this.pending.Values)
                {
                    answer.TrySetException(new WebSocketException("tunnel closed"));
                }
            }
        }
    }
}
