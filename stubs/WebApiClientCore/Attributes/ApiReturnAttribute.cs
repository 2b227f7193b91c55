// Stand-in for WebApiClientCore: return attributes (status check, then the result from the JSON body).
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using WebApiClientCore.Exceptions;

namespace WebApiClientCore.Attributes
{
    /// <summary>
    /// 处理响应、设置接口结果的特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public abstract class ApiReturnAttribute : Attribute
    {
        /// <summary>
        /// 是否在设置结果前确保响应状态码表示成功，不成功时抛出ApiResponseStatusException
        /// </summary>
        public bool EnsureSuccessStatusCode { get; set; } = true;

        /// <summary>
        /// 请求前修改请求
        /// </summary>
        public virtual Task OnRequestAsync(ApiRequestContext context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// 检查响应状态码并设置结果
        /// </summary>
        internal Task OnResponseAsync(ApiResponseContext context)
        {
            var response = context.HttpContext.ResponseMessage!;
            if (this.EnsureSuccessStatusCode && this.IsSuccessStatusCode(response.StatusCode) == false)
            {
                throw new ApiResponseStatusException(response);
            }
            return this.SetResultAsync(context);
        }

        /// <summary>
        /// 状态码是否表示成功
        /// </summary>
        protected virtual bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            return (int)statusCode >= 200 && (int)statusCode <= 299;
        }

        /// <summary>
        /// 设置context.Result
        /// </summary>
        /// <param name="context">响应上下文</param>
        public abstract Task SetResultAsync(ApiResponseContext context);
    }

    /// <summary>
    /// 把json响应内容反序列化为接口结果，接口未指定返回特性时使用它
    /// </summary>
    public class JsonReturnAttribute : ApiReturnAttribute
    {
        /// <summary>
        /// 请求json响应
        /// </summary>
        public override Task OnRequestAsync(ApiRequestContext context)
        {
            context.HttpContext.RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// 反序列化响应内容为结果
        /// </summary>
        public override async Task SetResultAsync(ApiResponseContext context)
        {
            var dataType = context.ActionDescriptor.ReturnDataType;
            var content = context.HttpContext.ResponseMessage!.Content;
            var json = await content.ReadAsByteArrayAsync();
            var options = context.HttpContext.HttpApiOptions.JsonDeserializeOptions;
            context.Result = json.Length == 0 ? null : JsonSerializer.Deserialize(json, dataType, options);
        }
    }
}
