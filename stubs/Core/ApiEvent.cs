// Stand-in for the author's utility library "Core": API events pushed to listeners.
namespace Core
{
    /// <summary>
    /// Api事件
    /// </summary>
    public interface IApiEvent
    {
    }

    /// <summary>
    /// Api事件，按运行时类型序列化
    /// </summary>
    public class ApiEvent : IApiEvent
    {
        /// <summary>
        /// 事件名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 事件数据
        /// </summary>
        public object? Data { get; set; }
    }

    /// <summary>
    /// Api事件发布者
    /// </summary>
    public interface IApiEventPublisher
    {
        /// <summary>
        /// 发布事件到频道
        /// </summary>
        Task PulishAsync(string channel, IApiEvent apiEvent);
    }
}
