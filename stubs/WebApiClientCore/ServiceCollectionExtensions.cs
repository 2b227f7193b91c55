// Stand-in for WebApiClientCore: the DI registration of HTTP-API interfaces and of their client-credentials token provider.
using Microsoft.Extensions.Options;
using WebApiClientCore;
using WebApiClientCore.Extensions.OAuths.TokenProviders;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// HTTP接口的注册
    /// </summary>
    public static class HttpApiServiceCollectionExtensions
    {
        /// <summary>
        /// 注册接口THttpApi（瞬时），其选项从与接口同名的配置节（如"IIotApi": { "HttpHost": ... }）绑定
        /// </summary>
        /// <returns>接口所用的命名HttpClient的创建者</returns>
        public static IHttpClientBuilder AddHttpApi<THttpApi>(this IServiceCollection services)
            where THttpApi : class
        {
            var name = typeof(THttpApi).Name;
            services.AddOptions<HttpApiOptions>(name).BindConfiguration(name);

            services.AddTransient(serviceProvider =>
            {
                var httpClient = serviceProvider.GetRequiredService<IHttpClientFactory>().CreateClient(name);
                var options = serviceProvider.GetRequiredService<IOptionsMonitor<HttpApiOptions>>().Get(name);
                return HttpApiProxy.Create<THttpApi>(serviceProvider, httpClient, options);
            });
            return services.AddHttpClient(name);
        }

        /// <summary>
        /// 注册接口THttpApi的客户端凭证token提供者（OAuthTokenAttribute使用），
        /// 选项从与接口同名的配置节（Endpoint、Credentials:Client_id/Client_secret）绑定
        /// </summary>
        public static OptionsBuilder<ClientCredentialsOptions> AddClientCredentialsTokenProvider<THttpApi>(this IServiceCollection services)
            where THttpApi : class
        {
            var name = typeof(THttpApi).Name;
            services.AddHttpClient();
            services.AddKeyedSingleton(typeof(THttpApi), (serviceProvider, key) => new ClientCredentialsTokenProvider(
                name,
                serviceProvider.GetRequiredService<IHttpClientFactory>(),
                serviceProvider.GetRequiredService<IOptionsMonitor<ClientCredentialsOptions>>()));
            return services.AddOptions<ClientCredentialsOptions>(name).BindConfiguration(name);
        }
    }
}
