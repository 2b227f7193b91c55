/*
 * Polls the fingerprint service every 100 ms until the host stops. A failure, such as the
 * exception raised when the native reader reports a negative count, is logged and the loop keeps
 * going.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ReaderApp.Applications;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ReaderService.HostedServices
{
    /// <summary>
    /// 指纹采集
    /// </summary>
    class FingerprintHostedService : BackgroundService
    {
        private readonly IFingerprintService service;
        private readonly ILogger<FingerprintHostedService> logger;
        private readonly TimeSpan interval = TimeSpan.FromMilliseconds(100);

        public FingerprintHostedService(IFingerprintService service, ILogger<FingerprintHostedService> logger)
        {
            this.service = service;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                try
                {
                    service.ReadFpAndRaise();
                }
                catch (Exception ex)
                {
                    logger.LogError((ex.InnerException ?? ex).Message);
                    // This extra wait adds to the delay in finally, so a failing reader is retried
                    // about every 1.1 s instead of ten times a second.
                    await Task.Delay(1000, stoppingToken);
                }
                finally
                {
                    await Task.Delay(interval, stoppingToken);
                }
            }
        }
    }
}
