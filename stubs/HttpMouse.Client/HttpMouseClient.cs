// Stand-in for HttpMouse.Client: a reverse tunnel that lets a server reach the local web site (ClientUri)
// through one WebSocket the client opens, so no inbound port is needed.
//
// Wire protocol (both ends):
// 1. The client opens a WebSocket to ServerUri (ws:// or wss://; http(s):// is taken as ws(s)://) with the
//    request headers "HttpMouse-ServerKey: <ServerKey>" (left out when empty) and "HttpMouse-ClientId: <ClientId>".
//    The server refuses a wrong key or a client id already connected by answering the upgrade with 401 / 409.
// 2. The server sends each HTTP request to relay as one UTF-8 JSON text message:
//      {"id":"<unique per connection>","method":"GET","path":"/adminapi/x?y=1",
//       "headers":{"Accept":["application/json"]},"body":"<base64>"|null}
//    path is the path and query; headers hold request and content headers, name -> values.
// 3. The client sends the request to ClientUri + path (Host, Connection, Keep-Alive, Transfer-Encoding, Upgrade,
//    TE, Trailer, Proxy-Connection and Content-Length headers dropped; no redirects followed, no cookies kept) and
//    answers with one text message, in any order, matched by id:
//      {"id":"<same id>","status":200,"headers":{"Content-Type":["text/html"]},"body":"<base64>"|null}
//    with the same headers dropped. When ClientUri cannot be reached the answer is status 502, body the error text.
// 4. Either side ends the tunnel with a WebSocket close; a lost connection surfaces as WebSocketException.
using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.Extensions.Options;

namespace HttpMouse.Client
{
    /// <summary>
    /// HttpMouse客户端选项
    /// </summary>
    public class HttpMouseClientOptions
    {
        /// <summary>
        /// 服务器的WebSocket地址
        /// </summary>
        public Uri ServerUri { get; set; } = default!;

        /// <summary>
        /// 连接服务器的密钥
        /// </summary>
        public string? ServerKey { get; set; }

        /// <summary>
        /// 客户端id，为空时不启用
        /// </summary>
        public string? ClientId { get; set; }

        /// <summary>
        /// 被访问的本地地址
        /// </summary>
        public Uri ClientUri { get; set; } = default!;
    }

    /// <summary>
    /// HttpMouse客户端
    /// </summary>
    public interface IHttpMouseClient : IDisposable
    {
        /// <summary>
        /// 转发服务器的请求，直到连接关闭
        /// </summary>
        Task TransportAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// HttpMouse客户端工厂
    /// </summary>
    public interface IHttpMouseClientFactory
    {
        /// <summary>
        /// 连接到服务器并创建客户端，连接失败时抛出WebSocketException
        /// </summary>
        Task<IHttpMouseClient> CreateAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// 隧道里的一个http请求
    /// </summary>
    internal record TunnelRequest(string Id, string Method, string Path, Dictionary<string, string[]>? Headers, string? Body);

    /// <summary>
    /// 隧道里的一个http响应
    /// </summary>
    internal record TunnelResponse(string Id, int Status, Dictionary<string, string[]> Headers, string? Body);

    internal sealed class HttpMouseClientFactory : IHttpMouseClientFactory
    {
        private readonly IOptionsMonitor<HttpMouseClientOptions> options;
        private readonly HttpClient httpClient = new(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });

        public HttpMouseClientFactory(IOptionsMonitor<HttpMouseClientOptions> options)
        {
            this.options = options;
        }

        public async Task<IHttpMouseClient> CreateAsync(CancellationToken cancellationToken)
        {
            var options = this.options.CurrentValue;
            var serverUri = new UriBuilder(options.ServerUri);
            serverUri.Scheme = serverUri.Scheme switch { "http" => "ws", "https" => "wss", var scheme => scheme };

            var webSocket = new ClientWebSocket();
            if (string.IsNullOrEmpty(options.ServerKey) == false)
            {
                webSocket.Options.SetRequestHeader("HttpMouse-ServerKey", options.ServerKey);
            }
            webSocket.Options.SetRequestHeader("HttpMouse-ClientId", options.ClientId);
            try
            {
                await webSocket.ConnectAsync(serverUri.Uri, cancellationToken);
            }
            catch
            {
                webSocket.Dispose();
                throw;
            }
            return new HttpMouseClient(webSocket, options.ClientUri, this.httpClient);
        }
    }

    internal sealed class HttpMouseClient : IHttpMouseClient
    {
        private static readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);
        private static readonly HashSet<string> droppedHeaders = new(StringComparer.OrdinalIgnoreCase)
        {
            "Host", "Connection", "Keep-Alive", "Transfer-Encoding", "Upgrade", "TE", "Trailer", "Proxy-Connection", "Content-Length"
        };

        private readonly ClientWebSocket webSocket;
        private readonly Uri clientUri;
        private readonly HttpClient httpClient;
        private readonly SemaphoreSlim sendLock = new(1, 1);

        public HttpMouseClient(ClientWebSocket webSocket, Uri clientUri, HttpClient httpClient)
        {
            this.webSocket = webSocket;
            this.clientUri = clientUri;
            this.httpClient = httpClient;
        }

        public async Task TransportAsync(CancellationToken cancellationToken)
        {
            var buffer = new byte[16 * 1024];
            using var message = new MemoryStream();
            while (true)
            {
                var result = await this.webSocket.ReceiveAsync(buffer, cancellationToken);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await this.webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancellationToken);
                    return;
                }

                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    var request = JsonSerializer.Deserialize<TunnelRequest>(message.ToArray(), jsonOptions)!;
                    message.SetLength(0);
                    _ = this.RelayAsync(request, cancellationToken);
                }
            }
        }

        /// <summary>
        /// 把请求发到本地地址并回传响应
        /// </summary>
        private async Task RelayAsync(TunnelRequest request, CancellationToken cancellationToken)
        {
            TunnelResponse response;
            try
            {
                using var httpRequest = new HttpRequestMessage(new HttpMethod(request.Method), new Uri(this.clientUri, request.Path));
                if (request.Body != null)
                {
                    httpRequest.Content = new ByteArrayContent(Convert.FromBase64String(request.Body));
                }
                foreach (var header in request.Headers ?? new())
                {
                    if (droppedHeaders.Contains(header.Key) == false && httpRequest.Headers.TryAddWithoutValidation(header.Key, header.Value) == false)
                    {
                        httpRequest.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                using var httpResponse = await this.httpClient.SendAsync(httpRequest, cancellationToken);
                var body = await httpResponse.Content.ReadAsByteArrayAsync(cancellationToken);
                var headers = httpResponse.Headers.Concat(httpResponse.Content.Headers)
                    .Where(item => droppedHeaders.Contains(item.Key) == false)
                    .ToDictionary(item => item.Key, item => item.Value.ToArray());
                response = new TunnelResponse(request.Id, (int)httpResponse.StatusCode, headers, Convert.ToBase64String(body));
            }
            catch (Exception ex) when (cancellationToken.IsCancellationRequested == false)
            {
                var body = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ex.Message));
                var headers = new Dictionary<string, string[]> { ["Content-Type"] = new[] { "text/plain; charset=utf-8" } };
                response = new TunnelResponse(request.Id, 502, headers, body);
            }

            await this.sendLock.WaitAsync(cancellationToken);
            try
            {
                var json = JsonSerializer.SerializeToUtf8Bytes(response, jsonOptions);
                await this.webSocket.SendAsync(json, WebSocketMessageType.Text, true, cancellationToken);
            }
            finally
            {
                this.sendLock.Release();
            }
        }

        public void Dispose()
        {
            this.webSocket.Dispose();
        }
    }
}
