/*
 * Polls the camera every 50 ms for as long as the host runs, leaving CameraService to decide
 * whether a frame is taken. An exception is logged using the inner exception's message when there
 * is one, and the loop continues.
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
    /// 摄像头采集
    /// </summary>
    class CameraHostedService : BackgroundService
    {
        private readonly CameraService camera;
        private readonly ILogger<CameraHostedService> logger;
        private readonly TimeSpan interval = TimeSpan.FromMilliseconds(50);

        public CameraHostedService(CameraService camera, ILogger<CameraHostedService> logger)
        {
            this.camera = camera;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (stoppingToken.IsCancellationRequested == false)
            {
                try
                {
                    camera.ReadImageAndRaise();
                }
                catch (Exception ex)
                {
                    logger.LogError((ex.InnerException ?? ex).Message);
                }
                finally
                {
                    // The delay in finally also follows a failure, so errors cannot spin the loop;
                    // on shutdown the token cancels the delay and ends the loop.
                    await Task.Delay(interval, stoppingToken);
                }
            }
        }
    }
}
