/*
 * Runs the built ReaderApp executable as a child process for a test class, pointing its devices at
 * a fresh temp folder with idcard, fingerprint and camera subfolders. The constructor picks a free
 * loopback port, starts the process on it and blocks until it accepts TCP connections. Dispose
 * kills the process tree and deletes the device folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace ReaderApp.Tests
{
    /// <summary>
    /// 启动编译好的ReaderApp可执行文件，设备目录为临时目录
    /// </summary>
    public sealed class ReaderAppProcess : IDisposable
    {
        private readonly Process process;

        /// <summary>
        /// The build location comes from an assembly metadata entry keyed ReaderAppDir; Single
        /// throws if that entry is absent or repeated.
        /// </summary>
        public string Directory { get; } = typeof(ReaderAppProcess).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(item => item.Key == "ReaderAppDir").Value;

        public string Devices { get; } = System.IO.Directory.CreateTempSubdirectory("reader-devices").FullName;

        public int Port { get; }

        public ReaderAppProcess()
        {
            foreach (var device in new[] { "idcard", "fingerprint", "camera" })
            {
                System.IO.Directory.CreateDirectory(Path.Combine(this.Devices, device));
            }
            Assert.True(File.Exists(Path.Combine(this.Directory, "termb.dll")), "run stubs/native/build.sh " + this.Directory);

            // Port 0 lets the OS choose a free port, which is released again before the app binds
            // it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var info = new ProcessStartInfo(Path.Combine(this.Directory, "ReaderApp"), $"--WebSocketListener:Port={this.Port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The app is told where the device folders are through this environment variable.
            info.Environment["READER_DEVICES"] = this.Devices;
            this.process = Process.Start(info);
            // Reading output asynchronously keeps the child from blocking when its redirected
            // pipes fill.
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();

            for (var i = 0; ; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", this.Port);
                    break;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            this.process.Kill(true);
            this.process.WaitForExit();
            System.IO.Directory.Delete(this.Devices, true);
        }
    }
}
