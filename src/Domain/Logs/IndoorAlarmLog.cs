/*
 * Stores an alarm raised inside a room, stored in table _IndoorAlarmLog and keyed by room
 * structure rather than by machine. The room's Id, its full name and the alarm type are required,
 * and the message is optional. Handler and HandleTime stay empty until someone records who dealt
 * with the alarm and when; HandleTime is nullable, so null means no handling time has been set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Domain.Enums;

namespace Domain.Logs
{
    /// <summary>
    /// Unlike AlarmLog and IntercomLog, this class has no [Serializable] attribute.
    /// </summary>
    [CleanLogs]
    [Table("_IndoorAlarmLog")]
    public class IndoorAlarmLog : IStringIdable
    {
        /// <summary>
        /// The string key of up to 50 characters has no Required attribute, so the creator must
        /// supply it.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 房间Id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string RoomStructId { get; set; }


        /// <summary>
        /// 房间名称
        /// </summary>
        [Required]
        [StringLength(100)]
        public string RoomStructFullName { get; set; }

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
        /// 处理人
        /// </summary>
        [StringLength(50)]
        public string Handler { get; set; }


        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTime? HandleTime { get; set; }


        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

    }
}
