/*
 * Runs an HttpMouse client connection in a reconnecting loop until it is stopped. EnableAsync
 * opens a client and transports over it, waiting 30 seconds after a failure before trying again;
 * Disable cancels the token source that EnableAsync creates, which ends the loop. The service is
 * registered as a singleton, so that token source field is shared by every caller.
 */
using HttpMouse.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;


namespace Application.HttpMouses
{
    /// <summary>
    /// HttpMouse客户端服务
    /// </summary>
    public class HttpMouseService : ApplicationService, Core.ISingletonDependency
    {
        private readonly IHttpMouseClientFactory httpMouseClientFactory;
        private readonly IOptionsMonitor<HttpMouseClientOptions> options;
        private readonly ILogger<HttpMouseService> logger;
        /// <summary>
        /// Replaced by each EnableAsync run and cancelled by Disable; null until the first run.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;

        public HttpMouseService(
            IHttpMouseClientFactory httpMouseClientFactory,
            IOptionsMonitor<HttpMouseClientOptions> options,
            ILogger<HttpMouseService> logger)
        {
            this.httpMouseClientFactory = httpMouseClientFactory;
            this.options = options;
            this.logger = logger;
        }

        /// <summary>
        /// 停用HttpMouse
        /// </summary>
        public void Disable()
        {
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 启用HttpMouse
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task EnableAsync(CancellationToken cancellationToken)
        {
            // Without a configured ClientId the service stays off and the method returns at once.
            if (string.IsNullOrEmpty(this.options.CurrentValue.ClientId) == true)
            {
                return;
            }
            // Cancels any loop started by an earlier call, so that loop stops once it next sees
            // its token.
            this.Disable();

            cancellationTokenSource = new CancellationTokenSource();
            // Either the caller's token or a later Disable ends the loop.
            using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationTokenSource.Token);
            while (linkedTokenSource.IsCancellationRequested == false)
            {
                try
                {
                    using var client = await httpMouseClientFactory.CreateAsync(linkedTokenSource.Token);
                    await client.TransportAsync(linkedTokenSource.Token);
                }
                catch (WebSocketException)
                {
                    // A socket failure is waited out without logging; a cancellation during this
                    // wait leaves the method as an OperationCanceledException instead of through
                    // the loop check.
                    await Task.Delay(TimeSpan.FromSeconds(30), linkedTokenSource.Token);
                }
                catch (Exception ex)
                {
                    this.logger.LogWarning("httpMouse异常：" + ex.Message);
                    // The continuation swallows the cancellation of the delay, so a stop requested
                    // here ends the loop through the while condition.
                    await Task.Delay(TimeSpan.FromSeconds(30), linkedTokenSource.Token).ContinueWith(_ => { }, TaskScheduler.Default);
                }
            }
        }
    }
}
