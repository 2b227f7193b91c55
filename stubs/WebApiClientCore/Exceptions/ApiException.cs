// Stand-in for WebApiClientCore: the exceptions of a request (wrapped in HttpRequestException for the caller).
namespace WebApiClientCore.Exceptions
{
    /// <summary>
    /// 接口请求的异常
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// 接口请求的异常
        /// </summary>
        /// <param name="message">提示消息</param>
        public ApiException(string? message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 响应状态码不表示成功的异常
    /// </summary>
    public class ApiResponseStatusException : ApiException
    {
        /// <summary>
        /// 响应消息
        /// </summary>
        public HttpResponseMessage ResponseMessage { get; }

        /// <summary>
        /// 响应状态码不表示成功的异常
        /// </summary>
        /// <param name="responseMessage">响应消息</param>
        public ApiResponseStatusException(HttpResponseMessage responseMessage)
            : base($"远程接口响应的状态码不表示成功：{(int)responseMessage.StatusCode} {responseMessage.ReasonPhrase}")
        {
            this.ResponseMessage = responseMessage;
        }
    }
}
