/*
 * Return attribute that checks the HTTP status itself and then deserializes the JSON. If the body
 * is an IIotResult whose Code is not Success, it turns that into an IotCodeException.
 */
using System.Net.Http;
using System.Threading.Tasks;
using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.Iots
{
    /// <summary>
    /// 物联网返回结果特性
    /// 对返回的json进行具体业务错误验证
    /// </summary>
    class IotReturnAttribute : JsonReturnAttribute
    {
        public IotReturnAttribute()
        {
            // The base check is switched off so a failed status raises IotHttpStatusException
            // below instead of the base exception.
            base.EnsureSuccessStatusCode = false;
        }

        public override async Task SetResultAsync(ApiResponseContext context)
        {
            if (IsSuccessStatusCode(context.HttpContext.ResponseMessage.StatusCode) == false)
            {
                throw new IotHttpStatusException(context.HttpContext.ResponseMessage);
            }

            await base.SetResultAsync(context);
            // Only results that implement IIotResult are checked, and other return types pass
            // through unchanged.
            if (context.Result is IIotResult result && result.Code != ErrorCode.Success)
            {
                throw new IotCodeException(result.Msg);
            }
        }
    }
}
