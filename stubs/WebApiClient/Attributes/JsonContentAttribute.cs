// Stand-in for WebApiClient (v1): [JsonContent] sends the parameter as the JSON body.
using System;

namespace WebApiClient.Attributes
{
    /// <summary>
    /// 参数作为json请求体
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class JsonContentAttribute : Attribute
    {
    }
}
