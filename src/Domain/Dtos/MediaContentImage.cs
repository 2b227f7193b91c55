using Domain.Enums;

namespace Domain.Dtos
{
    /// <summary>
    /// 媒体资源内容类 内容显示控制（图片）
    /// </summary>
    public class MediaContentImage
    {
        /// <summary>
        /// 资源文件ID表
        /// </summary>
        public string[] content { get; set; }

        /// <summary>
        /// 适应度
        /// </summary>
        public FitDegree fitdegree { get; set; } = FitDegree.contain;

        /// <summary>
        /// 轮播效果时间
        /// </summary>
        public int effectstime { get; set; } = 1000;

        /// <summary>
        /// 轮播间隔时间
        /// </summary>
        public int interval { get; set; } = 3000;

        public string way { get; set; } = "fade";
    }
}
