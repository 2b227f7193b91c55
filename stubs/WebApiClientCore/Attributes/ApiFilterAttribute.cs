// Stand-in for WebApiClientCore: filter attributes (run after the parameters, around the send) and the OAuth token filter.
using System.Net;
using System.Net.Http.Headers;
using Microsoft.Extensions.DependencyInjection;
using WebApiClientCore.Extensions.OAuths;
using WebApiClientCore.Extensions.OAuths.TokenProviders;

namespace WebApiClientCore.Attributes
{
    /// <summary>
    /// 在参数之后修改请求、在结果设置之后查看响应的过滤器特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public abstract class ApiFilterAttribute : Attribute
    {
        /// <summary>
        /// 执行顺序
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// 发送前修改请求
        /// </summary>
        public abstract Task OnRequestAsync(ApiRequestContext context);

        /// <summary>
        /// 收到响应后
        /// </summary>
        public abstract Task OnResponseAsync(ApiResponseContext context);
    }

    /// <summary>
    /// 使用接口的token提供者（AddClientCredentialsTokenProvider注册）获取的token
    /// </summary>
    public class OAuthTokenAttribute : ApiFilterAttribute
    {
        /// <summary>
        /// 获取token并用于请求
        /// </summary>
        public override async Task OnRequestAsync(ApiRequestContext context)
        {
            var provider = GetTokenProvider(context);
            var tokenResult = await provider.GetTokenAsync();
            this.UseTokenResult(context, tokenResult);
        }

        /// <summary>
        /// 响应401时丢弃缓存的token
        /// </summary>
        public override Task OnResponseAsync(ApiResponseContext context)
        {
            if (context.HttpContext.ResponseMessage?.StatusCode == HttpStatusCode.Unauthorized)
            {
                GetTokenProvider(context).ClearToken();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 使用token，默认设置Authorization请求头
        /// </summary>
        /// <param name="context">请求上下文</param>
        /// <param name="tokenResult">token</param>
        protected virtual void UseTokenResult(ApiRequestContext context, TokenResult tokenResult)
        {
            var scheme = string.IsNullOrEmpty(tokenResult.Token_type) ? "Bearer" : tokenResult.Token_type;
            context.HttpContext.RequestMessage.Headers.Authorization = new AuthenticationHeaderValue(scheme, tokenResult.Access_token);
        }

        /// <summary>
        /// The provider is fetched here as a keyed service under the interface type, and a missing
        /// one throws InvalidOperationException; WebApiClientCore instead obtains it through its
        /// token provider factory.
        /// </summary>
        private static ClientCredentialsTokenProvider GetTokenProvider(ApiRequestContext context)
        {
            var interfaceType = context.ActionDescriptor.InterfaceType;
            return context.HttpContext.ServiceProvider.GetKeyedService<ClientCredentialsTokenProvider>(interfaceType)
                ?? throw new InvalidOperationException($"未注册{interfaceType.Name}的token提供者");
        }
    }
}
