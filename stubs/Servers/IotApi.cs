// Stand-in for the IoT intercom platform's account API as IIotApi calls it (HttpHost http://127.0.0.1:5090/):
//   POST /api/accounts/{userId}  -> {code, msg, data: {isNewCreate, userId, loginToken, createTime}}
// Rules: the request must carry an Authorization header (equal to Iot:Authorization when that is set), else HTTP 401;
// a user id other than 1-64 letters, digits, '-' or '_' is answered code 1; the first call for a user id creates its
// account with a random login token (isNewCreate true), later calls return the same account (isNewCreate false).
// Accounts are kept in memory while the program runs.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Servers
{
    /// <summary>
    /// 物联网对讲平台账号接口的替身
    /// </summary>
    public class IotApi
    {
        private readonly ConcurrentDictionary<string, IntercomAccount> accounts = new();
        private readonly string? authorization;

        /// <summary>
        /// 物联网对讲平台账号接口的替身
        /// </summary>
        public IotApi(IConfiguration configuration)
        {
            this.authorization = configuration["Iot:Authorization"];
        }

        /// <summary>
        /// 注册路由
        /// </summary>
        public void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/api/accounts/{userId}", this.CreateAccount);
        }

        /// <summary>
        /// 创建对讲账号
        /// </summary>
        private IResult CreateAccount(string userId, HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (header.Length == 0 || (string.IsNullOrEmpty(this.authorization) == false && header != this.authorization))
            {
                return Results.Json(new { code = 401, msg = "unauthorized" }, statusCode: 401);
            }
            if (Regex.IsMatch(userId, "^[A-Za-z0-9_-]{1,64}$") == false)
            {
                return Results.Json(new { code = 1, msg = $"invalid userId: {userId}" });
            }

            var created = new IntercomAccount(true, userId, Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            var account = this.accounts.GetOrAdd(userId, created);
            return Results.Json(new { code = 0, msg = "ok", data = account == created ? account : account with { IsNewCreate = false } });
        }

        /// <summary>
        /// 对讲账号
        /// </summary>
        private record IntercomAccount(bool IsNewCreate, string UserId, string LoginToken, string CreateTime);
    }
}
