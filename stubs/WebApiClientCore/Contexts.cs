// Stand-in for WebApiClientCore: the contexts handed to the attributes of a request.
using System.Reflection;

namespace WebApiClientCore
{
    /// <summary>
    /// 一次请求的http上下文
    /// </summary>
    public class HttpContext
    {
        /// <summary>
        /// 发送请求的客户端
        /// </summary>
        public HttpClient HttpClient { get; }

        /// <summary>
        /// 请求消息
        /// </summary>
        public HttpApiRequestMessage RequestMessage { get; }

        /// <summary>
        /// 响应消息，发送后才有值
        /// </summary>
        public HttpResponseMessage? ResponseMessage { get; internal set; }

        /// <summary>
        /// 创建接口实例的服务提供者
        /// </summary>
        public IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// 接口的选项
        /// </summary>
        public HttpApiOptions HttpApiOptions { get; }

        internal HttpContext(HttpClient httpClient, IServiceProvider serviceProvider, HttpApiOptions httpApiOptions)
        {
            this.HttpClient = httpClient;
            this.ServiceProvider = serviceProvider;
            this.HttpApiOptions = httpApiOptions;
            this.RequestMessage = new HttpApiRequestMessage { RequestUri = httpApiOptions.HttpHost };
        }
    }

    /// <summary>
    /// 接口方法的描述
    /// </summary>
    public class ApiActionDescriptor
    {
        /// <summary>
        /// 接口类型
        /// </summary>
        public Type InterfaceType { get; }

        /// <summary>
        /// 接口方法
        /// </summary>
        public MethodInfo Member { get; }

        /// <summary>
        /// 返回的数据类型，ITask的T
        /// </summary>
        public Type ReturnDataType { get; }

        internal ApiActionDescriptor(Type interfaceType, MethodInfo member, Type returnDataType)
        {
            this.InterfaceType = interfaceType;
            this.Member = member;
            this.ReturnDataType = returnDataType;
        }
    }

    /// <summary>
    /// 请求上下文
    /// </summary>
    public class ApiRequestContext
    {
        /// <summary>
        /// http上下文
        /// </summary>
        public HttpContext HttpContext { get; }

        /// <summary>
        /// 接口方法的描述
        /// </summary>
        public ApiActionDescriptor ActionDescriptor { get; }

        /// <summary>
        /// 调用的参数值
        /// </summary>
        public object?[] Arguments { get; }

        internal ApiRequestContext(HttpContext httpContext, ApiActionDescriptor actionDescriptor, object?[] arguments)
        {
            this.HttpContext = httpContext;
            this.ActionDescriptor = actionDescriptor;
            this.Arguments = arguments;
        }

        /// <summary>
        /// 复制一个请求上下文
        /// </summary>
        protected ApiRequestContext(ApiRequestContext context)
            : this(context.HttpContext, context.ActionDescriptor, context.Arguments)
        {
        }
    }

    /// <summary>
    /// 参数上下文
    /// </summary>
    public class ApiParameterContext : ApiRequestContext
    {
        /// <summary>
        /// 参数
        /// </summary>
        public ParameterInfo Parameter { get; }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ParameterName => this.Parameter.Name!;

        /// <summary>
        /// 参数值
        /// </summary>
        public object? ParameterValue => this.Arguments[this.Parameter.Position];

        internal ApiParameterContext(ApiRequestContext context, ParameterInfo parameter)
            : base(context)
        {
            this.Parameter = parameter;
        }
    }

    /// <summary>
    /// 响应上下文
    /// </summary>
    public class ApiResponseContext : ApiRequestContext
    {
        /// <summary>
        /// 接口的结果
        /// </summary>
        public object? Result { get; set; }

        /// <summary>
        /// 处理响应时的异常
        /// </summary>
        public Exception? Exception { get; set; }

        internal ApiResponseContext(ApiRequestContext context)
            : base(context)
        {
        }
    }
}
