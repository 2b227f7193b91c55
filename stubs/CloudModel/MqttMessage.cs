// Stand-in for the cloud MQTT protocol model "CloudModel": the messages exchanged with the cloud broker.
// A request arrives on "sub" or "sub/<coId>" as JSON {id, action, mode, data}; the answer goes to "pub/<coId>"
// as {id, action, mode, code, message, data}. Enums travel as numbers.
namespace CloudModel
{
    /// <summary>
    /// 云端mqtt消息
    /// </summary>
    public class MqttMessage
    {
        /// <summary>
        /// 消息id，响应与请求的相同
        /// </summary>
        public string Id { get; set; } = default!;

        /// <summary>
        /// 动作
        /// </summary>
        public MqttAction Action { get; set; }

        /// <summary>
        /// 请求模式
        /// </summary>
        public RequestMode Mode { get; set; }
    }

    /// <summary>
    /// 带数据的云端请求
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class MqttRequest<T> : MqttMessage
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        public T Data { get; set; } = default!;
    }

    /// <summary>
    /// 对云端请求的响应
    /// </summary>
    public class MqttResponse : MqttMessage
    {
        /// <summary>
        /// 结果码
        /// </summary>
        public MqttCode Code { get; set; }

        /// <summary>
        /// 错误提示
        /// </summary>
        public string? Message { get; set; }
    }

    /// <summary>
    /// 带数据的响应
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class MqttResponse<T> : MqttResponse
    {
        /// <summary>
        /// 响应数据
        /// </summary>
        public T Data { get; set; } = default!;
    }

    /// <summary>
    /// 云端消息的动作
    /// </summary>
    public enum MqttAction
    {
        /// <summary>
        /// 心跳
        /// </summary>
        KeepAlive = 0,

        /// <summary>
        /// 获取版本号
        /// </summary>
        Version = 1,

        /// <summary>
        /// 获取某天的日志
        /// </summary>
        Logs = 2,

        /// <summary>
        /// 获取住户可用的机器
        /// </summary>
        Machine = 3,

        /// <summary>
        /// 更新住户的云端信息
        /// </summary>
        UpdateHouse = 4,

        /// <summary>
        /// 更新住户人脸
        /// </summary>
        UpdateFace = 5,

        /// <summary>
        /// 删除住户人脸
        /// </summary>
        DeleteFace = 6
    }

    /// <summary>
    /// 请求模式
    /// </summary>
    public enum RequestMode
    {
        /// <summary>
        /// 请求，需要响应；响应也带此模式
        /// </summary>
        Request = 0
    }

    /// <summary>
    /// 响应结果码
    /// </summary>
    public enum MqttCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Ok = 0,

        /// <summary>
        /// 没有处理此动作的处理者
        /// </summary>
        NotFound = 1,

        /// <summary>
        /// 参数错误
        /// </summary>
        ArgumentException = 2,

        /// <summary>
        /// 其它异常
        /// </summary>
        WarnException = 3
    }
}
