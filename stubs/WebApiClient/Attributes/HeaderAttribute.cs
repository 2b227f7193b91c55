// Stand-in for WebApiClient (v1): [Header(name, value)] sets a request header.
using System;

namespace WebApiClient.Attributes
{
    /// <summary>
    /// 请求头
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public string Name { get; }

        public string Value { get; }

        public HeaderAttribute(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
