// Stand-in for WebApiClientCore: a UTF-8 JSON request body.
using System.Net.Http.Headers;
using System.Text.Json;

namespace WebApiClientCore.HttpContents
{
    /// <summary>
    /// application/json请求内容
    /// </summary>
    public class JsonContent : ByteArrayContent
    {
        /// <summary>
        /// 把值序列化为json请求内容
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="options">json选项</param>
        public JsonContent(object? value, JsonSerializerOptions? options)
            : base(JsonSerializer.SerializeToUtf8Bytes(value, value?.GetType() ?? typeof(object), options))
        {
            this.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        }
    }
}
