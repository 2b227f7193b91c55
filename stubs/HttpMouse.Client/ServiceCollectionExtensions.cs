// Stand-in for HttpMouse.Client: the DI registration of the tunnel client.
using HttpMouse.Client;
using Microsoft.Extensions.Options;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// HttpMouse客户端的注册
    /// </summary>
    public static class HttpMouseClientServiceCollectionExtensions
    {
        /// <summary>
        /// 注册IHttpMouseClientFactory，选项从配置节"HttpMouse"（ServerUri、ServerKey、ClientId、ClientUri）绑定
        /// </summary>
        public static OptionsBuilder<HttpMouseClientOptions> AddHttpMouseClient(this IServiceCollection services)
        {
            services.AddSingleton<IHttpMouseClientFactory, HttpMouseClientFactory>();
            return services.AddOptions<HttpMouseClientOptions>().BindConfiguration("HttpMouse");
        }
    }
}
