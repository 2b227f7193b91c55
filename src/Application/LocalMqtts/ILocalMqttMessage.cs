using System;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 本地mqtt消息
    /// </summary>
    public interface ILocalMqttMessage
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        LocalMessageType Type { get; set; }

        /// <summary>
        /// 数据内容
        /// </summary>
        object Data { get; set; }

        /// <summary>
        /// 消息体创建时间
        /// </summary>
        DateTime Time { get; set; }
    }
}
