using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Domain.Enums;

namespace  Domain.Models
{
    ///<summary>多媒体公告内容</summary>
    [Serializable]
    [DisplayName("多媒体公告内容")]
    [Table("MediaAfficheContent")]
    public class MediaContent : IStringIdable
    {
        [Key]
        [StringLength(50)]
        [Column("MAC_Id")]
        public string Id { get; set; }

        /// <summary>
        /// 公告名称
        /// </summary>
        [StringLength(50)]
        [Column("MAC_Name")]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// 所属位置
        /// </summary>
        [StringLength(50)]
        [Column("MAC_PositionId")]
        public string PositionId { get; set; }

        /// <summary>
        /// 需要投放设备类型 0公告机，1 小区门口机(室外机)，
        /// </summary>
        [Column("MAC_FitDegree")]
        [EnumDataType(typeof(FitDegree))]
        public FitDegree FitDegree { get; set; }

        /// <summary>
        /// 文件类型 PHOTO = 0 图片,WORD = 1 文本,STREAM_MEDIA = 2 流媒体,VIDEO = 3 本地视频,VEDIO_AD = 4 广告机广告视频;
        /// </summary>
        [Column("MAC_MediaType")]
        public MediaType MediaType { get; set; }

        /// <summary>
        /// 资源路径
        /// </summary>
        [StringLength(200)]
        [Column("MAC_ResourceUrl")]
        public string ResourceUrl { get; set; }


        /// <summary>
        /// 资源MD5
        /// </summary>
        [StringLength(50)]
        [Column("MAC_ResourceMd5")]
        public string ResourceMd5 { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [StringLength(50)]
        [Column("MAC_Remarks")]
        public string Remarks { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime? ExpirationTime { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime? PublishTime { get; set; }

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
