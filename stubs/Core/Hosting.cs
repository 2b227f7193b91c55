// Stand-in for the author's utility library "Core": hosted-service bases with protected start/stop.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Core
{
    /// <summary>
    /// 启动时执行一次的后台服务
    /// </summary>
    public abstract class HostedService : IHostedService
    {
        /// <summary>
        /// 根服务提供者
        /// </summary>
        protected IServiceProvider Services { get; }

        protected HostedService(IServiceProvider services)
        {
            this.Services = services;
        }

        /// <summary>
        /// 创建作用域服务提供者
        /// </summary>
        protected ScopeServiceProvider CreateScopeServiceProvider() => new(this.Services.CreateScope());

        /// <summary>
        /// 启动服务
        /// </summary>
        protected abstract Task StartAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 停止服务
        /// </summary>
        protected virtual Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        Task IHostedService.StartAsync(CancellationToken cancellationToken) => this.StartAsync(cancellationToken);

        Task IHostedService.StopAsync(CancellationToken cancellationToken) => this.StopAsync(cancellationToken);
    }

    /// <summary>
    /// 长期运行的后台服务
    /// </summary>
    public abstract class HostedBackgroundService : Disposable, IHostedService
    {
        private Task? executeTask;
        private readonly CancellationTokenSource stoppingSource = new();

        /// <summary>
        /// 根服务提供者
        /// </summary>
        protected IServiceProvider Services { get; }

        protected HostedBackgroundService(IServiceProvider services)
        {
            this.Services = services;
        }

        /// <summary>
        /// 创建作用域服务提供者
        /// </summary>
        protected ScopeServiceProvider CreateScopeServiceProvider() => new(this.Services.CreateScope());

        /// <summary>
        /// 执行前
        /// </summary>
        protected virtual Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        /// <summary>
        /// 执行后台任务
        /// </summary>
        protected abstract Task ExecuteAsync(CancellationToken stoppingToken);

        /// <summary>
        /// 停止
        /// </summary>
        protected virtual Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        async Task IHostedService.StartAsync(CancellationToken cancellationToken)
        {
            await this.StartAsync(cancellationToken);
            this.executeTask = Task.Run(async () =>
            {
                try
                {
                    await this.ExecuteAsync(this.stoppingSource.Token);
                }
                catch (Exception ex) when (!this.stoppingSource.IsCancellationRequested)
                {
                    this.Services.GetService<ILoggerFactory>()?.CreateLogger(this.GetType()).LogError(ex, "后台服务异常终止");
                }
            });
        }

        async Task IHostedService.StopAsync(CancellationToken cancellationToken)
        {
            this.stoppingSource.Cancel();
            this.Dispose(); // 释放资源以结束不观察取消的执行循环
            if (this.executeTask != null)
            {
                await Task.WhenAny(this.executeTask, Task.Delay(Timeout.Infinite, cancellationToken));
            }
            await this.StopAsync(cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            this.stoppingSource.Cancel();
        }
    }

    /// <summary>
    /// 作用域服务提供者，释放时结束作用域
    /// </summary>
    public sealed class ScopeServiceProvider : IServiceProvider, IDisposable
    {
        private readonly IServiceScope scope;

        public ScopeServiceProvider(IServiceScope scope)
        {
            this.scope = scope;
        }

        public object? GetService(Type serviceType) => this.scope.ServiceProvider.GetService(serviceType);

        public void Dispose() => this.scope.Dispose();
    }
}
