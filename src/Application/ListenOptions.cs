using Core;
using System.Collections.Generic;

namespace Application
{
    /// <summary>
    /// 监听端口配置
    /// </summary>
    public class ListenOptions : IConfigureOptions
    {
        /// <summary>
        /// tcp端口
        /// </summary>
        public TcpPorts Tcp { get; set; } = new TcpPorts();

        /// <summary>
        /// udp端口
        /// </summary>
        public UdpPorts Udp { get; set; } = new UdpPorts();

        /// <summary>
        /// tcp端口
        /// </summary>
        public class TcpPorts
        {
            /// <summary>
            /// http端口
            /// </summary>
            public int Http { get; set; } = 80;

            /// <summary>
            /// 本地mqtt端口
            /// </summary>
            public int Mqtt { get; set; } = 1883;

            /// <summary>
            /// 获取所有端口
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetAll()
            {
                return new[] { this.Http, this.Mqtt };
            }
        }

        /// <summary>
        /// udp端口
        /// </summary>
        public class UdpPorts
        {
            /// <summary>
            /// 服务器发现的广播端口
            /// </summary>
            public int Broadcast { get; set; } = 7700;

            /// <summary>
            /// 户门口机搜索回复的本地端口
            /// </summary>
            public int RM_Reply { get; set; } = 7801;

            /// <summary>
            /// 获取所有端口
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetAll()
            {
                return new[] { this.Broadcast, this.RM_Reply };
            }
        }
    }
}
