// Stand-in for WebApiClientCore: action attributes (run first, by OrderIndex) and HttpGet/HttpPost.
namespace WebApiClientCore.Attributes
{
    /// <summary>
    /// 修改请求的方法或接口特性，按OrderIndex从小到大、在参数之前执行
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public abstract class ApiActionAttribute : Attribute
    {
        /// <summary>
        /// 执行顺序
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// 请求前修改请求
        /// </summary>
        /// <param name="context">请求上下文</param>
        public abstract Task OnRequestAsync(ApiRequestContext context);
    }

    /// <summary>
    /// 设置请求方法和路径，路径可含{参数名}模板，相对路径基于HttpHost
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public abstract class HttpMethodAttribute : ApiActionAttribute
    {
        /// <summary>
        /// 请求方法
        /// </summary>
        public HttpMethod Method { get; }

        /// <summary>
        /// 请求路径
        /// </summary>
        public string? Path { get; }

        /// <summary>
        /// 设置请求方法和路径
        /// </summary>
        protected HttpMethodAttribute(HttpMethod method, string? path)
        {
            this.Method = method;
            this.Path = path;
            this.OrderIndex = int.MinValue;
        }

        /// <summary>
        /// 设置请求方法和地址
        /// </summary>
        public override Task OnRequestAsync(ApiRequestContext context)
        {
            var request = context.HttpContext.RequestMessage;
            request.Method = this.Method;
            if (string.IsNullOrEmpty(this.Path) == false)
            {
                if (Uri.TryCreate(this.Path, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http"))
                {
                    request.RequestUri = uri;
                }
                else
                {
                    // A relative path with no HttpHost set throws InvalidOperationException in
                    // this stub, where WebApiClientCore throws its ApiInvalidConfigException.
                    var host = request.RequestUri ?? throw new InvalidOperationException($"未配置{context.ActionDescriptor.InterfaceType.Name}的HttpHost");
                    request.RequestUri = new Uri(host, this.Path);
                }
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// GET请求
    /// </summary>
    public class HttpGetAttribute : HttpMethodAttribute
    {
        /// <summary>
        /// GET请求
        /// </summary>
        /// <param name="path">请求路径</param>
        public HttpGetAttribute(string? path = null)
            : base(HttpMethod.Get, path)
        {
        }
    }

    /// <summary>
    /// POST请求
    /// </summary>
    public class HttpPostAttribute : HttpMethodAttribute
    {
        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="path">请求路径</param>
        public HttpPostAttribute(string? path = null)
            : base(HttpMethod.Post, path)
        {
        }
    }
}
