/*
 * Describes one TCP connection on this machine: endpoints, state and owning process id. It can
 * also terminate that owning process.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;

namespace Application.IpHelpers
{
    /// <summary>
    /// 在当前机器上使用的tcp服务信息
    /// </summary>
    public class TcpItem
    {
        /// <summary>
        /// 状态
        /// </summary>
        public TcpState State { get; set; }

        /// <summary>
        /// 本地地址
        /// </summary>
        public IPAddress LocalAddress { get; set; }

        /// <summary>
        /// 本地端口
        /// </summary>
        public int LocalPort { get; set; }

        /// <summary>
        /// 远程地址
        /// </summary>
        public IPAddress RemoteAddress { get; set; }

        /// <summary>
        /// 远程端口
        /// </summary>
        public int RemotePort { get; set; }

        /// <summary>
        /// 进程的PID
        /// </summary>
        public int OwningPid { get; set; }

        /// <summary>
        /// 结束占用端口的进程
        /// </summary>
        /// <returns></returns>
        public bool Kill()
        {
            // Returns false when the process no longer exists or cannot be killed, and any
            // exception is swallowed.
            try
            {
                using Process process = Process.GetProcessById(this.OwningPid);
                // Kill(true) ends the whole process tree, not only the owning process.
                process?.Kill(true);
                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        public override string ToString()
        {
            return string.Format(
                "{0}:{1} {2}:{3} {4}",
                LocalAddress,
                LocalPort,
                RemoteAddress,
                RemotePort,
                State);
        }
    }
}
