/*
 * Defines one display slot for media announcements as a rectangle in a grid. Height and Width are
 * limited to 1 to 100 and X and Y to 0 to 10. Only these Range bounds are checked here, so X = 10
 * passes and X = 11 or Width = 0 fails validation. The fields use MP_ column names except Enable
 * and the two timestamps, and new slots start enabled.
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
    [Table("MediaPosition")]
    public class MediaPosition : IStringIdable
    {
        /// <summary>
        /// [Key] marks Id as the primary key, stored in column MP_Id.
        /// </summary>
        [Key]
        [StringLength(50)]
        [Column("MP_Id")]
        public string Id { get; set; }

        /// <summary>
        /// 公告位名称
        /// </summary>
        [StringLength(50)]
        [Column("MP_Name")]
        public string Name { get; set; }

        /// <summary>
        /// 公告高度，范围：1-100。要求为《可用高度倍数》的整数倍。
        /// </summary>
        [Column("MP_Height")]
        [Range(1, 100)]
        public int Height { get; set; }

        /// <summary>
        /// 公告宽度，范围：1-100。要求为《可用宽度倍数》的整数倍。
        /// </summary>
        [Column("MP_Width")]
        [Range(1, 100)]
        public int Width { get; set; }

        /// <summary>
        /// 起始位置x坐标
        /// </summary>
        [Column("MP_X")]
        [Range(0,10)]
        public int X { get; set; }

        /// <summary>
        /// 起始位置y坐标
        /// </summary>
        [Column("MP_Y")]
        [Range(0, 10)]
        public int Y { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [StringLength(50)]
        [Column("MP_Remarks")]
        public string Remarks { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable { get; set; } = true;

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
