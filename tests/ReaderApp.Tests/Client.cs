/*
 * Speaks the ReaderApp WebSocket protocol as a test client: each message is JSON, replies carry
 * fromClient true and the request id, and server pushes carry fromClient false and an api name. A
 * background loop started by ConnectAsync joins frames into whole messages and queues each parsed
 * element in one unbounded channel. CallAsync, PushAsync and HasReceived all read from that single
 * queue, so a packet taken by one is gone for the others.
 */
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;

namespace ReaderApp.Tests
{
    /// <summary>
    /// 以网页的方式连接ReaderApp的WebSocket客户端
    /// </summary>
    sealed class Client : IAsyncDisposable
    {
        private readonly ClientWebSocket socket = new();
        /// <summary>
        /// Written only by ReceiveAsync and completed when the server sends Close, after which
        /// ReadAsync throws ChannelClosedException.
        /// </summary>
        private readonly Channel<JsonElement> packets = Channel.CreateUnbounded<JsonElement>();
        /// <summary>
        /// Kept so DisposeAsync can wait for the receive loop to end.
        /// </summary>
        private Task receiving;
        /// <summary>
        /// Last request id, incremented before each send, so the first call uses 1.
        /// </summary>
        private long id;

        public static async Task<Client> ConnectAsync(int port)
        {
            var client = new Client();
            await client.socket.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), CancellationToken.None);
            client.receiving = client.ReceiveAsync();
            return client;
        }

        private async Task ReceiveAsync()
        {
            // A message larger than 64 KB arrives over several reads and is gathered in message
            // until EndOfMessage.
            var buffer = new byte[64 * 1024];
            using var message = new MemoryStream();
            while (true)
            {
                var result = await this.socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    this.packets.Writer.Complete();
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    this.packets.Writer.TryWrite(JsonDocument.Parse(message.ToArray()).RootElement);
                    // Empties the stream for the next message while keeping its allocated buffer.
                    message.SetLength(0);
                }
            }
        }

        /// <summary>
        /// 调用Api，返回回复的数据包
        /// </summary>
        public async Task<JsonElement> CallAsync(string api, string bodyJson)
        {
            var id = ++this.id;
            // bodyJson is inserted as raw JSON text, so it must itself be valid JSON such as
            // "[2]"; api is inserted as is and must not contain quotes or backslashes.
            var json = $"{{\"api\":\"{api}\",\"id\":{id},\"body\":{bodyJson}}}";
            await this.socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None);
            // Pushes or other replies that arrive while waiting are read and dropped.
            return await this.NextAsync(item => item.GetProperty("fromClient").GetBoolean() && item.GetProperty("id").GetInt64() == id);
        }

        /// <summary>
        /// 等待服务器推送的指定Api，返回body的第一个参数
        /// </summary>
        public async Task<JsonElement> PushAsync(string api)
        {
            var packet = await this.NextAsync(item => item.GetProperty("fromClient").GetBoolean() == false && item.GetProperty("api").GetString() == api);
            // body must be an array; only its first element is returned.
            return packet.GetProperty("body")[0];
        }

        /// <summary>
        /// 已收到的数据包中是否有指定的推送
        /// </summary>
        public bool HasReceived(string api)
        {
            // Drains queued packets up to the first match; every non-matching packet read here is
            // lost to later calls.
            while (this.packets.Reader.TryRead(out var item))
            {
                if (item.GetProperty("api").GetString() == api)
                {
                    return true;
                }
            }
            return false;
        }

        private async Task<JsonElement> NextAsync(Func<JsonElement, bool> predicate)
        {
            // If no matching packet arrives within 10 seconds, ReadAsync throws
            // OperationCanceledException.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            while (true)
            {
                var item = await this.packets.Reader.ReadAsync(timeout.Token);
                if (predicate(item))
                {
                    return item;
                }
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Closing only the output side lets the server answer with Close, which ends the
            // receive loop awaited next.
            await this.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            await this.receiving;
            this.socket.Dispose();
        }
    }
}
