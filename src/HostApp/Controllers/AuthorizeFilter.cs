/*
 * Signs users in with a cookie principal and turns away requests whose principal is not an
 * authenticated user of type UserInfo. SetAuthorizedAsync issues the authentication cookie for a
 * given UserInfo. OnAuthorization runs before every action of a class or method marked with this
 * attribute.
 */
using Core.Web;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Application;
using Principal;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace HostApp.Controllers
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    internal class AuthorizeFilter : Attribute, IAuthorizationFilter
    {
        /// <summary>
        /// 登录授权
        /// </summary>
        /// <param name="httpContext"></param>
        /// <param name="userInfo"></param>
        public static async Task SetAuthorizedAsync(HttpContext httpContext, UserInfo userInfo)
        {
            var principal = User.CreateCookiePrincipal<UserInfo>(userInfo.Id, userInfo.Name);
            try
            {
                await httpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
            }
            catch (XmlException) // XML 文档中有错误
            {
                // On an XmlException the DataProtectionKey directory is deleted and the exception
                // is rethrown, so this call still fails but the directory is gone before any later
                // sign-in.
                DataProtectionKey.Directory.Delete();
                throw;
            }
        }

        /// <summary>
        /// 在授权中
        /// </summary>
        /// <param name="context"></param>
        void IAuthorizationFilter.OnAuthorization(AuthorizationFilterContext context)
        {
            this.OnAuthorization(context);
        }

        /// <summary>
        /// 在授权中
        /// </summary>
        /// <param name="context"></param>
        protected virtual void OnAuthorization(AuthorizationFilterContext context)
        {
            var user = context.HttpContext.User;
            if (this.IsAuthorized(user) == false)
            {
                // Setting Result ends the pipeline, so the action never runs and the client gets
                // 401 with this message.
                context.Result = new UnauthorizedObjectResult("未登录的用户");
            }
        }

        /// <summary>
        /// 是否授权
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool IsAuthorized(System.Security.Claims.ClaimsPrincipal user)
        {
            // Unauthenticated principals are rejected before the User wrapper is built.
            if (user.Identity.IsAuthenticated == false) return false;
            var auth = new User(user).Type;
            // The type is compared ignoring case, so "userinfo" is accepted as well.
            return auth.EqualsIgnoreCase("UserInfo");
        }
    }
}
