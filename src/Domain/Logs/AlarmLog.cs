/*
 * Persistent record of one alarm raised by an entrance machine, stored in table _AlarmLog. It
 * keeps the machine's Id and name, the alarm type, an optional image and two timestamps: the alarm
 * time reported by the device and the time the record was created.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Logs
{
    /// <summary>
    /// [Serializable] permits runtime serialization of instances; the other attributes set the
    /// table name and the CleanLogs marker.
    /// </summary>
    [Serializable]
    [CleanLogs]
    [Table("_AlarmLog")]
    public class AlarmLog : IStringIdable, IImageable
    {
        /// <summary>
        /// The key is a string of up to 50 characters with no Required attribute, so whoever
        /// creates the record must supply it.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 产生报警的门口机器Id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string MachineId { get; set; }

        /// <summary>
        /// 门口机器名称
        /// </summary>
        [StringLength(50)]
        public string MachineName { get; set; }

        /// <summary>
        /// 报警类型
        /// </summary>
        [EnumDataType(typeof(AlarmType))]
        public AlarmType AlarmType { get; set; }

        /// <summary>
        /// The image reference is optional and capped at 256 characters, so an alarm can be stored
        /// without any picture.
        /// </summary>
        [StringLength(256)]
        public string ImageSrc { get; set; }

        /// <summary>
        /// 报警时间 (设备的时间)
        /// </summary>
        public DateTime AlarmTime { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

    }
}
