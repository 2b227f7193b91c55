using System;
using System.ComponentModel.DataAnnotations;
using Domain.Enums;

namespace Application.Medias
{
    /// <summary>
    /// 媒体内容基输入帮助类
    /// </summary>
    public class MediaContentBaseInput
    {
        /// <summary>
        /// 广告位置ID
        /// </summary>
        [Required] [StringLength(50)] public string PositionId { get; set; }

        /// <summary>
        /// 填充方式
        /// </summary>
        [EnumDataType(typeof(FitDegree))] public FitDegree FitDegree { get; set; }

        /// <summary>
        /// 失效时间
        /// </summary>
        public DateTime? ExpirationTime { get; set; }

        /// <summary>
        /// 内容文件名
        /// </summary>
        [Required] [StringLength(50)] public string Name { get; set; }
        [StringLength(50)] public string Remarks { get; set; }
    }


    /// <summary>
    /// 媒体内容图片输入帮助类
    /// </summary>
    public class MediaContentImagesInput : MediaContentBaseInput
    {
        /// <summary>
        /// 播放方式,默认为淡入淡出(fade)
        /// </summary>
        public string Way { get; set; } = "fade";

        /// <summary>
        /// 更换间隔
        /// </summary>
        public int Interval { get; set; } = 3000;

        /// <summary>
        /// 切换过度时间
        /// </summary>
        public int EffectsTime { get; set; } = 1000;
    }

    /// <summary>
    /// 媒体视频写入配置
    /// </summary>
    public class MediaContentVideoInput : MediaContentBaseInput
    {
        /// <summary>
        /// 音量(0~100)
        /// </summary>
        [Range(0, 100)]
        public int Volume { get; set; } = 80;

        /// <summary>
        /// 播放速度
        /// </summary>
        public int Multiple { get; set; } = 1;
    }
}
