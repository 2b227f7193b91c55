/*
 * A TCP listener whose port comes from the configuration key WebSocketListener:Port; if the key is
 * absent, GetValue yields 0 and Start passes 0 on.
 */
using Microsoft.Extensions.Configuration;
using NetworkSocket;

namespace ReaderApp.WebSockets
{
    /// <summary>
    /// 表示Websocket监听器
    /// </summary>
    public class WebSocketListener : TcpListener
    {
        private readonly int port;

        public WebSocketListener(IConfiguration configuration)
        {
            this.port = configuration.GetValue<int>("WebSocketListener:Port");
        }


        public void Start()
        {
            base.Start(this.port);
        }
    }
}
