// Stand-in for the author's "Principal" library: the signed-in user (admin or device) read from the cookie principal.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;

namespace Principal
{
    /// <summary>
    /// 用户
    /// </summary>
    public class User
    {
        const string RoomStructIdClaim = "roomStructId";

        public User(ClaimsPrincipal principal)
        {
            this.Id = principal.FindFirstValue(ClaimTypes.NameIdentifier) ?? string.Empty;
            this.Name = principal.FindFirstValue(ClaimTypes.Name) ?? string.Empty;
            this.Type = principal.FindFirstValue(ClaimTypes.Role) ?? string.Empty;
            this.RoomStructId = principal.FindFirstValue(RoomStructIdClaim) ?? string.Empty;
        }

        /// <summary>
        /// 用户id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 用户类型，即实体类型名称
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// 房间结构id
        /// </summary>
        public string RoomStructId { get; }

        /// <summary>
        /// 创建cookie身份
        /// </summary>
        public static ClaimsPrincipal CreateCookiePrincipal<T>(string id, string name, string? roomStructId = null)
        {
            var claims = new List<Claim>
            {
                new(ClaimTypes.NameIdentifier, id),
                new(ClaimTypes.Name, name ?? string.Empty),
                new(ClaimTypes.Role, typeof(T).Name),
            };
            if (roomStructId != null)
            {
                claims.Add(new Claim(RoomStructIdClaim, roomStructId));
            }
            return new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme));
        }
    }

    /// <summary>
    /// 当前用户访问器
    /// </summary>
    public interface IUserAccessor
    {
        /// <summary>
        /// 当前用户
        /// </summary>
        User User { get; }
    }

    /// <summary>
    /// 从http上下文读取当前用户
    /// </summary>
    public class HttpUserAccessor : IUserAccessor
    {
        private readonly IHttpContextAccessor httpContextAccessor;

        public HttpUserAccessor(IHttpContextAccessor httpContextAccessor)
        {
            this.httpContextAccessor = httpContextAccessor;
        }

        public User User => new(this.httpContextAccessor.HttpContext?.User ?? new ClaimsPrincipal());
    }
}
