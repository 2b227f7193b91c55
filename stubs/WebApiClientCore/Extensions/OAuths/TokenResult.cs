// Stand-in for WebApiClientCore.Extensions.OAuths: the token endpoint's JSON reply (RFC 6749 5.1/5.2).
namespace WebApiClientCore.Extensions.OAuths
{
    /// <summary>
    /// token结果
    /// </summary>
    public class TokenResult
    {
        /// <summary>
        /// 访问令牌
        /// </summary>
        public string? Access_token { get; set; }

        /// <summary>
        /// 有效秒数
        /// </summary>
        public long Expires_in { get; set; }

        /// <summary>
        /// 令牌类型
        /// </summary>
        public string? Token_type { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public string? Error { get; set; }

        /// <summary>
        /// 错误描述
        /// </summary>
        public string? Error_description { get; set; }
    }
}
