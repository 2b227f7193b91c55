/*
 * Answers UDP discovery datagrams so clients without a known server address can find this host.
 * The socket is bound to all IPv4 addresses on the configured broadcast port. ExecuteAsync
 * receives one datagram at a time, and RecvAndReplyAsync compares it byte for byte with two ASCII
 * markers. Receive and send share one SocketAwaitableEventArgs, so calls must stay strictly one
 * after another; by default replies go to the sender address the last receive left in it.
 */
using Application;
using Application.LocalNetworks;
using Core;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    /// <summary>
    /// udp广播服务
    /// 主要用于在客户端在没有IP情况下主动寻找服务端
    /// </summary>
    internal class UdpBroadcastBackgroundervice : HostedBackgroundService
    {
        /// <summary>
        /// 服务提供者
        /// </summary>
        private readonly IServiceProvider services;

        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILogger<UdpBroadcastBackgroundervice> logger;

        /// <summary>
        /// 内存缓存
        /// </summary>
        private readonly IMemoryCache memoryCache;

        /// <summary>
        /// 缓冲区
        /// </summary>
        private readonly Memory<byte> socketBuffer = new byte[1024];

        /// <summary>
        /// socket
        /// </summary>
        private readonly Socket socket = new(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        /// <summary>
        /// 异步事件
        /// </summary>
        private readonly SocketAwaitableEventArgs eventAwaitable = new();

        /// <summary>
        /// 任意端口
        /// </summary>
        private readonly EndPoint anyIpAddressBroadcastEndpoint;

        /// <summary>
        /// 网络标志
        /// </summary>
        private const string networkMarkString = "SERVER_NETWORK";

        /// <summary>
        /// 网络广播内存
        /// </summary>
        private readonly Memory<byte> networkMarkMemory = Encoding.ASCII.GetBytes(networkMarkString);

        /// <summary>
        /// 客户端发来标记
        /// </summary>
        private readonly Memory<byte> clientMarkMemory = Encoding.ASCII.GetBytes("GET_SERVER_IPADDRESS");

        /// <summary>
        /// 服务端发出标记
        /// </summary>
        private readonly Memory<byte> serverMarkMemory = Encoding.ASCII.GetBytes("THIS_IS_FROM_SERVER");

        /// <summary>
        /// udp广播服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="listenOptions"></param>
        /// <param name="logger"></param>
        /// <param name="memoryCache"></param>
        public UdpBroadcastBackgroundervice(
            IServiceProvider services,
            IOptionsMonitor<ListenOptions> listenOptions,
            ILogger<UdpBroadcastBackgroundervice> logger,
            IMemoryCache memoryCache)
            : base(services)
        {
            this.services = services;
            this.logger = logger;
            this.memoryCache = memoryCache;
            // The port is read once from ListenOptions.Udp.Broadcast; later option changes are not
            // applied to the bound socket.
            this.anyIpAddressBroadcastEndpoint = new IPEndPoint(IPAddress.Any, listenOptions.CurrentValue.Udp.Broadcast);
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="stoppingToken"></param>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
            // Broadcast must be enabled for the later send to IPAddress.Broadcast to be allowed.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            socket.Bind(this.anyIpAddressBroadcastEndpoint);
            this.logger.LogInformation($"启用监听{this.anyIpAddressBroadcastEndpoint}的udp广播");

            // The loop also stops once the service is disposed, since the socket and event args
            // can't be used after that.
            while (stoppingToken.IsCancellationRequested == false && this.IsDisposed == false)
            {
                try
                {
                    await this.RecvAndReplyAsync();
                }
                catch (Exception ex)
                {
                    // Only the message is logged, as a warning; receive or reply errors never end
                    // the loop.
                    this.logger.LogWarning(ex.Message);
                }
            }
        }

        /// <summary>
        /// 接收和回复
        /// </summary>
        private async Task<int> RecvAndReplyAsync()
        {
            // The receive buffer is attached again each time because ReplyAsync puts its own
            // buffer on the shared event args.
            this.eventAwaitable.SetBuffer(this.socketBuffer);
            // RemoteEndPoint must be set before ReceiveFromAsync; the receive replaces it with the
            // sender's address.
            this.eventAwaitable.RemoteEndPoint = anyIpAddressBroadcastEndpoint;
            // False means the receive finished at once and no completion event will fire, so
            // Complete is called here to release the await.
            if (this.socket.ReceiveFromAsync(this.eventAwaitable) == false)
            {
                this.eventAwaitable.Complete();
            }

            var length = await this.eventAwaitable;
            // A zero-length datagram gets no reply.
            if (length == 0) // 空数据包，无需回复
            {
                return length;
            }

            // Only the received bytes are compared, so a marker with extra trailing bytes matches
            // neither branch and gets no reply.
            var buffer = this.socketBuffer[0..length];
            if (buffer.Span.SequenceEqual(this.clientMarkMemory.Span))
            {
                // GET_SERVER_IPADDRESS is answered with THIS_IS_FROM_SERVER, sent to the sender
                // still held in RemoteEndPoint.
                await this.ReplyAsync(this.serverMarkMemory);
            }
            else if (buffer.Span.SequenceEqual(this.networkMarkMemory.Span))
            {
                // SERVER_NETWORK gets a JSON reply with the client's address, the server address
                // from IpFactory, and subnet mask, gateway and DNS from the cached SysConfig.
                var sysConfig = await this.GetSysConfigAsync();
                var remoteEndPoint = (this.eventAwaitable.RemoteEndPoint as IPEndPoint)!;
                var ipFactory = this.services.GetService<IpFactory>();
                var reply = new BroadcastReply
                {
                    // 这条指令服务端↔客户端，通用
                    Action = networkMarkString,
                    ClientIp = remoteEndPoint.Address.ToString(),
                    ServerIp = ipFactory.GetServerIPAddress()?.ToString(),
                    ServerSubnetMask = sysConfig.SubnetMask,
                    ServerGateway = sysConfig.Gateway,
                    ServerDNS = sysConfig.Dns,
                };
                var replyBuffer = JsonTextSerializer.SerializeToUtf8Bytes(reply);

                // 双向都回
                var clientBroadcastEndPoint = new IPEndPoint(IPAddress.Broadcast, remoteEndPoint.Port);
                await this.ReplyAsync(replyBuffer);
                // This leaves RemoteEndPoint set to the broadcast endpoint; the next receive
                // resets it before use.
                await this.ReplyAsync(replyBuffer, clientBroadcastEndPoint);
            }

            return length;
        }

        /// <summary>
        /// 发送响应
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="remoteEndPoint">null则回到原地址</param>
        /// <returns></returns>
        private async Task<int> ReplyAsync(Memory<byte> buffer, EndPoint? remoteEndPoint = null)
        {
            this.eventAwaitable.SetBuffer(buffer);
            // With no endpoint given, the sender address from the last receive is kept, so the
            // reply goes back to the requester.
            if (remoteEndPoint != null)
            {
                this.eventAwaitable.RemoteEndPoint = remoteEndPoint;
            }
            // Same handling for a send that finishes at once as for the receive.
            if (this.socket.SendToAsync(this.eventAwaitable) == false)
            {
                this.eventAwaitable.Complete();
            }
            var length = await eventAwaitable;
            return length;
        }

        /// <summary>
        /// 获取系统配置
        /// </summary>
        /// <returns></returns>
        private Task<SysConfig> GetSysConfigAsync()
        {
            // SysConfig is cached for 10 seconds, so a burst of requests reads the database about
            // once per 10 seconds; if the table has no row, the cached value is null.
            return this.memoryCache.GetOrCreateAsync("SysConfig", async e =>
            {
                e.SetAbsoluteExpiration(TimeSpan.FromSeconds(10d));
                // Each load makes its own scope because the DbContext is scoped, while this hosted
                // service lives as long as the host.
                using var scope = this.CreateScopeServiceProvider();
                var sqlDbContext = scope.GetService<SqlDbContext>();
                return await sqlDbContext.SysConfig.AsNoTracking().FirstOrDefaultAsync();
            });
        }

        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            this.socket.Dispose();
            this.eventAwaitable.Dispose();
        }
    }
}
