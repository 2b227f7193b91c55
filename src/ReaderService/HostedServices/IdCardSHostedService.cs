/*
 * Polls IdCardService every 300 ms until the host stops. Errors are logged using the inner
 * exception's message when there is one, and polling resumes after the usual delay.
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
    /// 身份证读卡
    /// </summary>
    class IdCardSHostedService : BackgroundService
    {
        private readonly IdCardService idCard;
        private readonly ILogger<IdCardSHostedService> logger;
        private readonly TimeSpan interval = TimeSpan.FromMilliseconds(300);

        public IdCardSHostedService(IdCardService idCard, ILogger<IdCardSHostedService> logger)
        {
            this.idCard = idCard;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                try
                {
                    idCard.ReadIdAndRaise();
                }
                catch (Exception ex)
                {
                    // Only the message is logged, not the stack trace.
                    logger.LogError((ex.InnerException ?? ex).Message);
                }
                finally
                {
                    await Task.Delay(interval, stoppingToken);
                }
            }
        }
    }
}
