using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    class EnvironmentHostedService : Core.HostedService
    {
        private readonly IWebHostEnvironment webHostEnvironment;
        private readonly ILogger<EnvironmentHostedService> logger;

        public EnvironmentHostedService(
            IServiceProvider services,
            IWebHostEnvironment webHostEnvironment,
            ILogger<EnvironmentHostedService> logger)
            : base(services)
        {
            this.webHostEnvironment = webHostEnvironment;
            this.logger = logger;
        }

        protected override Task StartAsync(CancellationToken stoppingToken)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"CurrentDirectory: {Environment.CurrentDirectory}")
               .AppendLine($"ContentRootPath: {this.webHostEnvironment.ContentRootPath}")
               .AppendLine($"WebRootPath: {this.webHostEnvironment.WebRootPath}")
               .AppendLine($"BaseDirectory: {AppContext.BaseDirectory}")
               .Append($"AppVersion: {this.GetType().Assembly.GetName().Version}");
            this.logger.LogInformation(sb.ToString());
            return Task.CompletedTask;
        }
    }
}
