using Core;

namespace Application.Medias
{
    /// <summary>
    /// 资源配置
    /// </summary>
    public class MediasOptions : IConfigureOptions
    {
        /// <summary>
        /// 音视频资源目录
        /// </summary>
        public string ResourceDir { get; set; } = "resource";

        /// <summary>
        ///媒体文件
        /// </summary>
        public string ConfigFile { get; set; } = "config.json";

        /// <summary>
        /// zip文件后缀
        /// </summary>
        public string ZipSuffix { get; set; } = ".zip";
    }
}
