/*
 * Records one unlock event in table _UnlockLog. It stores the machine and house involved, how the
 * door was opened, an optional card number and image id, the direction, the temperature, the card
 * match similarity and the time. Length caps come from StringLength, and only MachineId is marked
 * Required. IsIn and the readings are nullable. There are two temperature properties: the obsolete
 * decimal __Temperature__ maps to column Temperature, while the double Temperature maps to column
 * Temperature2, so new code uses Temperature, as the Obsolete message directs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Domain.Enums;
using Domain.Logs;

namespace Domain.Logs
{
    /// <summary>
    /// 开锁日志
    /// </summary>
    [Table("_UnlockLog")]
    [CleanLogs]
    [Serializable]
    public class UnlockLog : IStringIdable, IImageable
    {
        /// <summary>
        /// Id satisfies IStringIdable and may be up to 50 characters; it carries no Required mark.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }


        /// <summary>
        /// 终端设备id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string MachineId { get; set; }
        /// <summary>
        /// 设备（终端）名称
        /// </summary>
        [StringLength(50)]
        public string MachineName { get; set; }

        /// <summary>
        /// 房间id
        /// </summary>
        [StringLength(50)]
        public string HouseId { get; set; }/// <summary>
                                               /// 房间名称
                                               /// </summary>
        [StringLength(30)]
        public string HouseName { get; set; }
        /// <summary>
        /// 房间地址
        /// </summary>
        [StringLength(150)]
        public string HouseAddress { get; set; }

        /// <summary>
        /// Validation rejects any number not defined in UnlockType, so 13 fails while 0 through 12
        /// pass.
        /// </summary>
        [EnumDataType(typeof(UnlockType))]
        public UnlockType UnlockType { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        [StringLength(50)]
        public string CardNo { get; set; }


        /// <summary>
        /// 开锁时间
        /// </summary>
        public DateTime UnlockTime { get; set; }
        /// <summary>
        /// 图片id
        /// </summary>
        [StringLength(256)]
        public string ImageSrc { get; set; }

        /// <summary>
        /// 进出方向（如果支持）
        /// </summary>
        public bool? IsIn { get; set; }

        /// <summary>
        /// 采集时温度
        /// </summary>
        [System.Obsolete("请使用Temperature替换")]
        [Column("Temperature")]
        public decimal? __Temperature__ { get; set; }

        /// <summary>
        /// 采集时温度
        /// </summary>
        [Column("Temperature2")]
        public double? Temperature { get; set; }

        /// <summary>
        /// 卡片比对匹配度
        /// </summary>
        public double? Similarity { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
