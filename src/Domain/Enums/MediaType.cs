using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum MediaType
    {
        /// <summary>
        /// 图片
        /// </summary>
        [Display(Name = "图片")]
        Image = 0,
        /// <summary>
        /// 视频
        /// </summary>
        [Display(Name = "视频")]
        Video = 1
    }

}
