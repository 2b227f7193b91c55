using System;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DataAttribute : Attribute
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public Type DataType { get; private set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        /// <param name="dataType"></param>
        public DataAttribute(Type dataType)
        {
            DataType = dataType;
        }
    }
}
