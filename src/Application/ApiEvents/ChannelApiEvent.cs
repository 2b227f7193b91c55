using Core;

namespace Application.ApiEvents
{
    /// <summary>
    /// 频道事件
    /// </summary>
    public class ChannelApiEvent
    {
        /// <summary>
        /// 获取目标频道
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// 获取Api事件
        /// </summary>
        public ApiEvent ApiEvent { get; set; }
    }
}
