using Core;
using System.ComponentModel.DataAnnotations;

namespace Application.CloudMqtts
{
    /// <summary>
    /// 云端mqtt配置选项
    /// </summary>
    public class CloudMqttOptions : IConfigureOptions
    {
        /// <summary>
        /// 云端mqtt服务器主机
        /// </summary>
        public string? Server { get; set; }

        /// <summary>
        /// 云端mqtt服务器端口
        /// </summary>
        public int Port { get; set; } = 1883;
    }
}
