using Domain;
using System;
using System.ComponentModel.DataAnnotations;

#nullable disable

namespace Application.LocalMqtts
{
    /// <summary>
    /// mqtt消息
    /// </summary>
    public class LocalMqttMessage : ILocalMqttMessage
    {
        /// <summary>
        /// 消息类型  
        /// </summary>
        [EnumDataType(typeof(LocalMessageType))]
        public LocalMessageType Type { get; set; }

        /// <summary>
        /// 数据内容  
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 消息体创建时间  
        /// <para>采用中国时区</para>
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;

        /// <summary>
        /// mqtt消息
        /// </summary>
        public LocalMqttMessage()
        {
        }

        /// <summary>
        /// mqtt消息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        public LocalMqttMessage(object data, LocalMessageType type)
        {
            Data = data;
            Type = type;
        }
    }

    /// <summary>
    /// mqtt消息
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LocalMqttMessage<T> : ILocalMqttMessage
    {
        /// <summary>
        /// 消息类型  
        /// </summary>
        [EnumDataType(typeof(LocalMessageType))]
        public LocalMessageType Type { get; set; }

        /// <summary>
        /// 数据内容  
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// 消息体创建时间  
        /// <para>采用中国时区</para>
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;

        /// <summary>
        /// mqtt消息
        /// </summary>
        public LocalMqttMessage()
        {
        }

        object ILocalMqttMessage.Data { get => this.Data; set => this.Data = (T)value; }
    }
}
