/*
 * Runs an outside media server program found at rtsp/mediaServer.exe, relative to the current
 * directory, and passes it the web root path. ExecuteAsync first kills every running process of
 * that name, then starts a fresh one. StopAsync and Dispose kill it again. Processes are found by
 * name, not by a saved handle, so any process called mediaServer is affected.
 */
using Core;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;

namespace HostApp.HostedServices
{
    /// <summary>
    /// 流媒体后台服务 
    /// 负责拉rtsp的视频源
    /// </summary>
    internal class RtspBackgroundService : HostedBackgroundService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILogger<RtspBackgroundService> logger;

        /// <summary>
        /// webHost环境
        /// </summary>
        private readonly IWebHostEnvironment webHostEnvironment;

        /// <summary>
        /// 流媒体程序路径
        /// </summary>
        private readonly string mediaServiceFileName = "rtsp/mediaServer.exe";

        public RtspBackgroundService(IServiceProvider services, ILogger<RtspBackgroundService> logger, IWebHostEnvironment webHostEnvironment)
           : base(services)
        {
            this.logger = logger;
            this.webHostEnvironment = webHostEnvironment;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="stoppingToken"></param>
        /// <returns></returns>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Yields so the rest runs asynchronously and the caller is not held up by killing and
            // starting processes.
            await Task.Yield();
            // Killing first removes copies left from a previous run, so after the start only the
            // new one remains.
            this.KillMediaServer();
            this.StartMediaServer();
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override Task StopAsync(CancellationToken cancellationToken)
        {
            this.KillMediaServer();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            this.KillMediaServer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// 启动媒体服务
        /// </summary>
        private Process StartMediaServer()
        {
            var si = new ProcessStartInfo()
            {
                FileName = this.mediaServiceFileName,
                Arguments = this.webHostEnvironment.WebRootPath.Replace("\\", "/"),
                WorkingDirectory = Path.GetFullPath(Path.GetDirectoryName(this.mediaServiceFileName)),
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            // A missing program means nothing starts and null is returned; ExecuteAsync ignores
            // the returned Process either way.
            if (File.Exists(si.FileName) == false) return null;
            this.logger.LogInformation("正在启动" + si.FileName);
            return Process.Start(si);
        }

        /// <summary>
        /// 杀死多个进程
        /// </summary>
        private void KillMediaServer()
        {
            // The name without its extension, mediaServer, is what GetProcessesByName matches.
            var processName = Path.GetFileNameWithoutExtension(this.mediaServiceFileName);
            var processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                try
                {
                    // A failure on one process is logged and the loop goes on; the finally block
                    // disposes each Process object.
                    process.Kill();
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "尝试杀死media进程失败");
                }
                finally
                {
                    process.Dispose();
                }
            }
        }
    }
}
