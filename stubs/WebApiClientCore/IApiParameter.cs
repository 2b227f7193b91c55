// Stand-in for WebApiClientCore: a parameter value that writes itself into the request.
namespace WebApiClientCore
{
    /// <summary>
    /// 自行修改请求的参数值
    /// </summary>
    public interface IApiParameter
    {
        /// <summary>
        /// 请求前修改请求
        /// </summary>
        /// <param name="context">参数上下文</param>
        Task OnRequestAsync(ApiParameterContext context);
    }
}
