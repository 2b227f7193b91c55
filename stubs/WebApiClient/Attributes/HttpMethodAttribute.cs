// Stand-in for WebApiClient (v1): [HttpGet]/[HttpPost] with a relative path that may hold {name} templates.
using System;
using System.Net.Http;

namespace WebApiClient.Attributes
{
    /// <summary>
    /// 请求方法与相对路径
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public abstract class HttpMethodAttribute : Attribute
    {
        public HttpMethod Method { get; }

        public string Path { get; }

        protected HttpMethodAttribute(HttpMethod method, string path)
        {
            this.Method = method;
            this.Path = path;
        }
    }

    /// <summary>
    /// GET请求
    /// </summary>
    public sealed class HttpGetAttribute : HttpMethodAttribute
    {
        public HttpGetAttribute(string path) : base(HttpMethod.Get, path)
        {
        }
    }

    /// <summary>
    /// POST请求
    /// </summary>
    public sealed class HttpPostAttribute : HttpMethodAttribute
    {
        public HttpPostAttribute(string path) : base(HttpMethod.Post, path)
        {
        }
    }
}
