using System.ComponentModel.DataAnnotations;

namespace Application.Medias
{
    /// <summary>
    /// 播放位置模型
    /// </summary>
    public class MediaPositionInput
    {
        /// <summary>
        /// 播放位置名称
        /// </summary>
        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// 播放位置高度
        /// </summary>
        [Range(1, 1920)]
        public int Height { get; set; }

        /// <summary>
        /// 播放位置宽度
        /// </summary>
        [Range(1, 1920)]
        public int Width { get; set; }

        /// <summary>
        /// 位置 X轴
        /// </summary>
        [Range(0, 1920)]
        public int X { get; set; }

        /// <summary>
        /// 位置 Y轴
        /// </summary>
        [Range(0, 1920)]
        public int Y { get; set; }
    }
}
