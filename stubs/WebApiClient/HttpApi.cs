// Stand-in for WebApiClient (v1): creates an HTTP API interface at run time (DispatchProxy) over one
// HttpClient that keeps cookies, applying [HttpGet]/[HttpPost] {name} templates, [Header], [JsonContent]
// and [TraceFilter]; a non-2xx reply throws HttpRequestException, a JSON reply is read into the result type.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using WebApiClient.Attributes;

namespace WebApiClient
{
    /// <summary>
    /// http接口的创建
    /// </summary>
    public static class HttpApi
    {
        /// <summary>
        /// 创建接口实例，所有请求共用一个保存cookie的HttpClient
        /// </summary>
        /// <param name="httpHost">服务地址</param>
        public static TInterface Create<TInterface>(Uri httpHost) where TInterface : class, IHttpApi
        {
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true };
            var baseAddress = httpHost.AbsoluteUri.EndsWith('/') ? httpHost : new Uri(httpHost.AbsoluteUri + "/");
            var api = DispatchProxy.Create<TInterface, HttpApiProxy>();
            ((HttpApiProxy)(object)api).Init(typeof(TInterface), new HttpClient(handler) { BaseAddress = baseAddress });
            return api;
        }
    }

    /// <summary>
    /// 把接口方法调用转换为http请求
    /// </summary>
    public class HttpApiProxy : DispatchProxy
    {
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new DateTimeConverter() }
        };

        private Type interfaceType;
        private HttpClient httpClient;

        internal void Init(Type interfaceType, HttpClient httpClient)
        {
            this.interfaceType = interfaceType;
            this.httpClient = httpClient;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.DeclaringType == typeof(IDisposable))
            {
                this.httpClient.Dispose();
                return null;
            }
            var resultType = method.ReturnType.GetGenericArguments()[0];
            Func<Task<object>> invoker = () => this.SendAsync(method, args, resultType);
            return Activator.CreateInstance(typeof(ApiTask<>).MakeGenericType(resultType), invoker);
        }

        private async Task<object> SendAsync(MethodInfo method, object[] args, Type resultType)
        {
            var action = method.GetCustomAttribute<HttpMethodAttribute>();
            var path = action.Path;
            HttpContent content = null;
            var parameters = method.GetParameters();
            for (var i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].IsDefined(typeof(JsonContentAttribute)))
                {
                    var json = JsonSerializer.Serialize(args[i], parameters[i].ParameterType, jsonOptions);
                    content = new StringContent(json, Encoding.UTF8, "application/json");
                    continue;
                }
                // A parameter without [JsonContent] only fills a {name} placeholder in the path,
                // matched ignoring case, and is dropped when the path has no such placeholder.
                // WebApiClient, unlike this stub, treats a parameter that has no attribute as
                // [PathQuery] and appends it to the query string.
                var value = Uri.EscapeDataString(Convert.ToString(args[i], CultureInfo.InvariantCulture) ?? string.Empty);
                var placeholder = "{" + parameters[i].Name + "}";
                path = path.Replace(placeholder, value, StringComparison.OrdinalIgnoreCase);
            }

            using var request = new HttpRequestMessage(action.Method, new Uri(this.httpClient.BaseAddress, path)) { Content = content };
            var headers = this.interfaceType.GetCustomAttributes<HeaderAttribute>().Concat(method.GetCustomAttributes<HeaderAttribute>());
            foreach (var header in headers)
            {
                request.Headers.Remove(header.Name);
                request.Headers.TryAddWithoutValidation(header.Name, header.Value);
            }

            using var response = await this.httpClient.SendAsync(request);
            var body = await response.Content.ReadAsStringAsync();
            var trace = method.GetCustomAttribute<TraceFilterAttribute>() ?? this.interfaceType.GetCustomAttribute<TraceFilterAttribute>();
            trace?.Write($"{this.interfaceType.Name}.{method.Name}: {action.Method} {request.RequestUri} -> {(int)response.StatusCode} {response.ReasonPhrase}");
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}", null, response.StatusCode);
            }
            return JsonSerializer.Deserialize(body, resultType, jsonOptions);
        }

        /// <summary>
        /// 读取ISO或"yyyy-MM-dd HH:mm:ss"格式的时间
        /// </summary>
        private class DateTimeConverter : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return reader.TryGetDateTime(out var value) ? value : DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value);
            }
        }
    }
}
