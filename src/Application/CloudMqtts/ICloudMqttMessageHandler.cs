using System.Threading.Tasks;

namespace Application.CloudMqtts
{
    /// <summary>
    /// 云端mqtt的消息处理者
    /// </summary>
    public interface ICloudMqttMessageHandler
    {
        /// <summary>
        /// 是否可以处理
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool CanHandle(CloudMqttContext context);

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        Task HandleAsync(CloudMqttContext context);
    }
}
