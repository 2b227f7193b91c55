/*
 * Starts the web host. When launched with the "reatart" argument, it first kills every other
 * process that has the same process name and the same executable path, waiting for each one to
 * exit. It then builds and runs a host rooted at the application directory, with an optional
 * dbsettings.json, daily log files and Startup for web setup.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;

namespace HostApp
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // 数据库还原后以reatart参数重启，关闭同一程序文件的旧进程
            if (args.Contains("reatart"))
            {
                var current = Process.GetCurrentProcess();
                // The current process is excluded by Id, and the path check leaves alone other
                // programs that share the process name.
                foreach (var process in Process.GetProcessesByName(current.ProcessName).Where(item => item.Id != current.Id && item.MainModule?.FileName == current.MainModule?.FileName))
                {
                    process.Kill();
                    // Waiting makes sure each old process has ended before the new host is built
                    // and starts listening.
                    process.WaitForExit();
                }
            }

            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            // 工作目录与内容目录为程序所在目录，db、logs和wwwroot都是相对路径
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            return Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .ConfigureAppConfiguration(config => config.AddJsonFile("dbsettings.json", optional: true))
                // 按天的日志文件logs/log{yyyyMMdd}.txt，云端可以读取
                .ConfigureLogging(logging => logging.AddFile("logs/log{Date}.txt"))
                .ConfigureWebHostDefaults(web => web.UseStartup<Startup>());
        }
    }
}
