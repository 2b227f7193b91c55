/*
 * Tracks whether the Baidu face API endpoint, read from the IBaidubceFaceApi configuration
 * section, accepts TCP connections. RefreshNetworkAsync opens a test connection to the endpoint's
 * host and port and stores the outcome in IsAvailable, which callers read between refreshes. Any
 * exception, including cancellation or a missing configuration section, leaves the flag false.
 */
using Core;
using Microsoft.Extensions.Configuration;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WebApiClientCore.Extensions.OAuths.TokenProviders;

namespace Application.BaiduAis
{
    /// <summary>
    /// 百度云网络
    /// </summary>
    public class BaiduceNetwork : ISingletonDependency
    {
        private readonly ClientCredentialsOptions options;

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsAvailable { get; set; }


        /// <summary>
        /// 百度云网络
        /// </summary>
        /// <param name="configuration"></param>
        public BaiduceNetwork(IConfiguration configuration)
        {
            this.options = configuration.GetSection("IBaidubceFaceApi").Get<ClientCredentialsOptions>();
        }

        /// <summary>
        /// 刷新网络可用性
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task RefreshNetworkAsync(CancellationToken cancellationToken)
        {
            try
            {
                var uri = this.options.Endpoint;
                // Host names go through DnsEndPoint, so name resolution happens inside the connect
                // call.
                if (uri.HostNameType == UriHostNameType.Dns)
                {
                    this.IsAvailable = await ConnectAsync(new DnsEndPoint(uri.Host, uri.Port), cancellationToken);
                    return;
                }

                // A literal IP host is parsed and connected to directly.
                if (IPAddress.TryParse(uri.Host, out var ipAddress))
                {
                    this.IsAvailable = await ConnectAsync(new IPEndPoint(ipAddress, uri.Port), cancellationToken);
                    return;
                }

                // Hosts that are neither DNS names nor parsable IPs count as unavailable.
                this.IsAvailable = false;
            }
            catch (Exception)
            {
                this.IsAvailable = false;
            }
        }

        /// <summary>
        /// 连接到终结点
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="cancellation"></param>
        /// <returns></returns>
        private static async Task<bool> ConnectAsync(EndPoint endPoint, CancellationToken cancellation)
        {
            // The socket exists only for this probe and is disposed on return, so the connection
            // is closed right after it is made.
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            await socket.ConnectAsync(endPoint, cancellation);
            // A failed connect throws instead of returning false, so most unavailable results come
            // from the catch in RefreshNetworkAsync.
            return socket.Connected;
        }
    }
}
