// Stand-in for WebApiClientCore.Extensions.OAuths: the client-credentials options and token provider.
// The token is asked for with POST Endpoint, form grant_type=client_credentials&client_id=..&client_secret=..,
// and kept until nine tenths of expires_in have passed or an API call answers 401.
using System.Text.Json;
using Microsoft.Extensions.Options;
using WebApiClientCore.Exceptions;

namespace WebApiClientCore.Extensions.OAuths.TokenProviders
{
    /// <summary>
    /// 客户端凭证
    /// </summary>
    public class ClientCredentials
    {
        /// <summary>
        /// 客户端id
        /// </summary>
        public string? Client_id { get; set; }

        /// <summary>
        /// 客户端密钥
        /// </summary>
        public string? Client_secret { get; set; }
    }

    /// <summary>
    /// 客户端凭证模式的选项，从以接口名命名的配置节绑定
    /// </summary>
    public class ClientCredentialsOptions
    {
        /// <summary>
        /// token请求地址
        /// </summary>
        public Uri? Endpoint { get; set; }

        /// <summary>
        /// 客户端凭证
        /// </summary>
        public ClientCredentials Credentials { get; set; } = new ClientCredentials();
    }

    /// <summary>
    /// 一个接口的客户端凭证token提供者
    /// </summary>
    public sealed class ClientCredentialsTokenProvider
    {
        private static readonly JsonSerializerOptions jsonOptions = new() { PropertyNameCaseInsensitive = true };
        private readonly string name;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IOptionsMonitor<ClientCredentialsOptions> options;
        private readonly SemaphoreSlim semaphore = new(1, 1);
        private TokenResult? token;
        private DateTime refreshTime;

        internal ClientCredentialsTokenProvider(string name, IHttpClientFactory httpClientFactory, IOptionsMonitor<ClientCredentialsOptions> options)
        {
            this.name = name;
            this.httpClientFactory = httpClientFactory;
            this.options = options;
        }

        /// <summary>
        /// 获取缓存的或新申请的token
        /// </summary>
        public async Task<TokenResult> GetTokenAsync()
        {
            await this.semaphore.WaitAsync();
            try
            {
                // When the cached token has expired, this stub always asks the endpoint for a new
                // one. The real token provider first tries the reply's refresh token, if it has
                // one, and this stub's TokenResult has no field to hold one.
                if (this.token == null || DateTime.UtcNow >= this.refreshTime)
                {
                    this.token = await this.RequestTokenAsync();
                    this.refreshTime = this.token.Expires_in > 0 ? DateTime.UtcNow.AddSeconds(this.token.Expires_in * 0.9) : DateTime.MaxValue;
                }
                return this.token;
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// 丢弃缓存的token
        /// </summary>
        public void ClearToken()
        {
            this.token = null;
        }

        private async Task<TokenResult> RequestTokenAsync()
        {
            var options = this.options.Get(this.name);
            var endpoint = options.Endpoint ?? throw new InvalidOperationException($"未配置{this.name}:Endpoint");
            var form = new List<KeyValuePair<string, string>>
            {
                KeyValuePair.Create("grant_type", "client_credentials"),
                KeyValuePair.Create("client_id", options.Credentials.Client_id ?? string.Empty),
                KeyValuePair.Create("client_secret", options.Credentials.Client_secret ?? string.Empty)
            };

            using var client = this.httpClientFactory.CreateClient();
            using var response = await client.PostAsync(endpoint, new FormUrlEncodedContent(form));
            var json = await response.Content.ReadAsByteArrayAsync();
            var token = json.Length == 0 ? null : JsonSerializer.Deserialize<TokenResult>(json, jsonOptions);
            if (response.IsSuccessStatusCode == false || string.IsNullOrEmpty(token?.Access_token))
            {
                throw new ApiException($"获取token失败：{(int)response.StatusCode} {token?.Error} {token?.Error_description}");
            }
            return token;
        }
    }
}
