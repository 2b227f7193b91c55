using Domain.Enums;

namespace Domain.Dtos
{
    /// <summary>
    /// 媒体资源内容类 内容显示控制（视频）
    /// </summary>
    public class MediaContentVideo
    {
        /// <summary>
        /// 资源文件ID列表
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 适应度
        /// </summary>
        public FitDegree fitdegree { get; set; } = FitDegree.contain;

        /// <summary>
        /// 音量
        /// </summary>
        public int volume { get; set; } = 80;

        /// <summary>
        /// 视频速度倍数
        /// </summary>
        public int multiple { get; set; } = 1;
    }
}
