/*
 * Thrown when the IoT server's HTTP status code is not a success code, keeping the response
 * message.
 */
using System.Net.Http;
using WebApiClientCore.Exceptions;

namespace Application.Iots
{
    /// <summary>
    /// 物联网的Http响应码非预期的异常
    /// </summary>
    public class IotHttpStatusException : ApiResponseStatusException
    {
        public IotHttpStatusException(HttpResponseMessage responseMessage) : base(responseMessage)
        {
        }
    }
}
