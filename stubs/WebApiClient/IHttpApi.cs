// Stand-in for WebApiClient (v1): the marker interface of HTTP API interfaces.
using System;

namespace WebApiClient
{
    /// <summary>
    /// 表示http接口，释放时释放其HttpClient
    /// </summary>
    public interface IHttpApi : IDisposable
    {
    }
}
