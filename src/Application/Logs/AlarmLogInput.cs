using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Logs
{
    /// <summary>
    /// 报警日志模型
    /// </summary>
    public class AlarmLogInput
    {
        /// <summary>
        /// 报警类型
        /// </summary>
        [EnumDataType(typeof(AlarmType))]
        public AlarmType AlarmType { get; set; }

        /// <summary>
        /// 报警时间
        /// </summary>
        public DateTime AlarmTime { get; set; }
    }
}
