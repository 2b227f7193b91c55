/*
 * Link row between a media position and a device-type string, stored in table MediaPositionEqType
 * with MPE_ column names. Neither EqType nor PositionId is Required, and both are capped at 50
 * characters. The timestamps are set at construction.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Models
{
    ///<summary>多媒体公告位</summary>
    [Serializable]
    [DisplayName("多媒体公告位")]
    [Table("MediaPositionEqType")]
    public class MediaPositionEqType : IStringIdable
    {
        /// <summary>
        /// [Key] marks Id as the primary key, stored in column MPE_Id.
        /// </summary>
        [Key]
        [StringLength(50)]
        [Column("MPE_Id")]
        public string Id { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [StringLength(50)]
        [Column("MPE_EqType")]
        public string EqType { get; set; }

        /// <summary>
        /// 公告位Id
        /// </summary>
        [StringLength(50)]
        [Column("MPE_PositionId")]
        public string PositionId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime LastModifyTime { get; set; } = DateTime.Now;


    }
}
