// Stand-in for WebApiClientCore: the options of one HTTP-API interface.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WebApiClientCore
{
    /// <summary>
    /// HTTP接口的选项，从以接口名命名的配置节绑定
    /// </summary>
    public class HttpApiOptions
    {
        /// <summary>
        /// 请求的主机地址，HttpGet/HttpPost的相对路径基于它
        /// </summary>
        public Uri? HttpHost { get; set; }

        /// <summary>
        /// 序列化请求内容的json选项
        /// </summary>
        public JsonSerializerOptions JsonSerializeOptions { get; set; } = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// 反序列化响应内容的json选项
        /// </summary>
        public JsonSerializerOptions JsonDeserializeOptions { get; set; } = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new JsonStringEnumConverter() }
        };
    }
}
