/*
 * Attaches the OAuth access token obtained by the base attribute to Baidu cloud requests as a URL
 * query parameter.
 */
using WebApiClientCore;
using WebApiClientCore.Attributes;
using WebApiClientCore.Extensions.OAuths;

namespace Application.BaiduAis
{
    /// <summary>
    /// 提供基于RFC6749协议的AccessToken申请、刷新和续期功能
    /// </summary>
    internal class BaidubceTokenAttribute : OAuthTokenAttribute
    {
        /// <summary>
        /// 使用OAuth的access_token参数
        /// </summary>
        /// <param name="context"> 请求上下文</param>
        /// <param name="tokenResult">tokenResult</param>
        protected override void UseTokenResult(ApiRequestContext context, TokenResult tokenResult)
        {
            // This override decides where the token is placed: as access_token in the query,
            // leaving the rest of the URL as it is.
            context.HttpContext.RequestMessage.AddUrlQuery("access_token", tokenResult.Access_token);
        }
    }
}
