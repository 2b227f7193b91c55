/*
 * Record of one intercom session between an entrance machine and a household, stored in table
 * _IntercomLog. The household's name and address are kept as copied text with their own length
 * limits (30 and 150), not as a reference to a House row. Begin and end times are always present.
 * UnlockTime is nullable and stays null when no unlock was recorded during the call.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Logs
{
    /// <summary>
    /// [Serializable] allows runtime serialization, as in AlarmLog, which also carries an image
    /// reference.
    /// </summary>
    [Serializable]
    [CleanLogs]
    [Table("_IntercomLog")]
    public class IntercomLog : IStringIdable, IImageable
    {
        /// <summary>
        /// The key is a string of up to 50 characters, not marked Required, so it must be assigned
        /// before saving.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 门口机器Id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string MachineId { get; set; }

        /// <summary>
        /// 门口机器名称
        /// </summary>
        [StringLength(50)]
        public string MachineName { get; set; }

        ///<summary>户户名称（不保存业主电话）</summary>
        [StringLength(30)]
        public string HouseName { get; set; }

        ///<summary>户户地址（不保存业主电话）</summary>
        [StringLength(150)]
        public string HouseAddress { get; set; }


        /// <summary>
        /// 对讲开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }


        /// <summary>
        /// 对讲结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The snapshot reference is optional and capped at 256 characters, the same limit AlarmLog
        /// uses for its image.
        /// </summary>
        [StringLength(256)]
        public string ImageSrc { get; set; }


        /// <summary>
        /// 开锁时间
        /// </summary>
        public DateTime? UnlockTime { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }




    }
}
