/*
 * Thrown when the IoT server answers with a business error code, carrying the server's message.
 */
using WebApiClientCore.Exceptions;

namespace Application.Iots
{
    /// <summary>
    /// 物联网的服务端返回错误信息
    /// </summary>
    public class IotCodeException : ApiException
    {
        public IotCodeException(string message) : base(message)
        {
        }
    }
}
