using System.ComponentModel.DataAnnotations;

namespace Application.ThirdClouds
{
    /// <summary>
    /// 社区
    /// </summary>
    public class ThirdCloudCommunity
    {
        /// <summary>
        /// 社区Id
        /// </summary>
        [Required]
        public string Id { get; set; } = default!;
        /// <summary>
        /// 社区名称
        /// </summary>
        [Required]
        public string Name { get; set; } = default!;

        /// <summary>
        /// 物业终端与业主终端的通信密钥
        /// </summary>
        public string? IotAuthorization { get; set; }

        /// <summary>
        /// 用户Id格式，{用户ID}为特殊字符
        /// </summary>
        public string? IntercomUserIdFormat { get; set; }
    }
}
