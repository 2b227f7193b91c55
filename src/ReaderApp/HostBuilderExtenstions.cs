/*
 * Unless a debugger is attached, points both the process working directory and the host content
 * root at the executable's folder, so relative paths resolve beside the exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Extensions.Hosting;

namespace ReaderApp
{
    static class HostBuilderExtenstions
    {
        /// <summary>
        /// 在release模式下将环境目录设置为exe文件所在目录
        /// 可避免在windows service中执行工作目录为system32目录的问题
        /// </summary>
        /// <param name="hostBuilder"></param>
        /// <returns></returns>
        public static IHostBuilder UseBinPathEnvironment(this IHostBuilder hostBuilder)
        {
            if (Debugger.IsAttached == false)
            {
                var exeFullFileName = Process.GetCurrentProcess().MainModule.FileName;
                var exeRootPath = Path.GetDirectoryName(exeFullFileName);
                // Setting both keeps plain file access and host configuration loading on the same
                // base folder.
                Environment.CurrentDirectory = exeRootPath;
                hostBuilder.UseContentRoot(exeRootPath);
            }
            return hostBuilder;
        }
    }
}
