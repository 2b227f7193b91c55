/*
 * Describes an alarm raised by an indoor machine, and can flip a door alarm to its opposite state
 * while keeping the message text in step.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.IndoorAlarmLogs 
{
    /// <summary>
    /// 室内机报警输入参数
    /// </summary>
    public class IndoorAlarmInput
    {
        /// <summary>
        /// 室内机所在房号
        /// </summary>
        [Required]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        /// <summary>
        /// 报警类型
        /// </summary>
        [Required]
        [EnumDataType(typeof(IndoorAlarmType))]
        public IndoorAlarmType AlarmType { get; set; }

        /// <summary>
        /// 报警信息
        /// </summary>
        [StringLength(50)]
        public string AlarmMessage { get; set; }

        /// <summary>
        /// 变化报警类型
        /// </summary>
        public void ChangeAlarmType() 
        {
            // Only the four door types are swapped, each with its partner; any other alarm type is
            // left as it is.
            switch (AlarmType)
            {
                case IndoorAlarmType.开门:
                    AlarmType = IndoorAlarmType.关门;
                    break;
                case IndoorAlarmType.访客门开门:
                    AlarmType = IndoorAlarmType.访客门关门;
                    break;
                case IndoorAlarmType.关门:
                    AlarmType = IndoorAlarmType.开门;
                    break;
                case IndoorAlarmType.访客门关门:
                    AlarmType = IndoorAlarmType.访客门开门;
                    break;
            }

            // The message is rewritten only when it contains ']': everything up to and including
            // the first ']' is replaced by the new type in brackets, e.g. "[开门]front" becomes
            // "[关门]front"; with no ']' or a null message the text is untouched.
            var index = AlarmMessage == null ? -1 : AlarmMessage.IndexOf(']');
            if (index >= 0)
            {
                var subString = AlarmMessage.AsSpan().Slice(index + 1).ToString();
                AlarmMessage = $"[{AlarmType}]{subString}";
            }
        }
    }
}
