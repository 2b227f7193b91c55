// Stand-in for NetworkSocket's JsonWebSocketSession and JsonPacket (not served by any registry):
// a WebSocket session with a tag dictionary; InvokeApi pushes a packet to the client.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NetworkSocket.WebSocket
{
    /// <summary>
    /// 表示JsonWebSocket会话
    /// </summary>
    public class JsonWebSocketSession
    {
        private readonly System.Net.WebSockets.WebSocket webSocket;
        private readonly SemaphoreSlim sendLock = new(1);
        private long packetId;

        /// <summary>
        /// 获取会话的标签
        /// </summary>
        public ITag Tag { get; } = new TagDictionary();

        internal JsonWebSocketSession(System.Net.WebSockets.WebSocket webSocket)
        {
            this.webSocket = webSocket;
        }

        /// <summary>
        /// 调用客户端的Api，不等待回复
        /// </summary>
        public void InvokeApi(string api, params object[] parameters)
        {
            var packet = new JsonPacket { api = api, fromClient = false, id = Interlocked.Increment(ref this.packetId), body = parameters };
            this.SendAsync(packet).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 发送数据包，同一时间只发送一个
        /// </summary>
        internal async Task SendAsync(JsonPacket packet)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(packet, JsonPacket.Options);
            await this.sendLock.WaitAsync();
            try
            {
                await this.webSocket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                this.sendLock.Release();
            }
        }

        private class TagDictionary : ConcurrentDictionary<string, object>, ITag
        {
            public TagItem Get(string key) => new(this.TryGetValue(key, out var value) ? value : null);

            public void Set(string key, object value) => this[key] = value;
        }
    }

    /// <summary>
    /// 表示JsonWebSocket的数据包
    /// </summary>
    public class JsonPacket
    {
        internal static readonly JsonSerializerOptions Options = new()
        {
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public string api { get; set; }
        public bool fromClient { get; set; } = true;
        public long id { get; set; }
        public bool state { get; set; } = true;
        public object body { get; set; }
    }
}
