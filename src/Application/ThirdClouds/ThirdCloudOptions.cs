using Core;

namespace Application.ThirdClouds
{
    /// <summary>
    /// 第三方云服务配置
    /// </summary>
    public class ThirdCloudOptions : IConfigureOptions
    {
        /// <summary>
        /// 访问第三方云服务的凭证
        /// </summary>
        public string? Authorization { get; set; }

        /// <summary>
        /// 社区验证的url
        /// </summary>
        public string CommunityValidateUri { get; set; } = default!;
    }
}
