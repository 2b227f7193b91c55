/*
 * MVC filters for device requests. AuthorizeFilter lets through only authenticated users whose
 * type matches a given machine class name, and its static helper signs a machine in with the
 * cookie scheme. The exception filter turns any unhandled action exception into an API result. The
 * last attribute is a marker that exempts an action from form-to-JSON conversion.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Core.Web;
using Principal;
using System;
using System.Threading.Tasks;

namespace MachineApi
{
    /// <summary>
    /// 设备授权过滤器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class AuthorizeFilter : Attribute, IAuthorizationFilter
    {
        /// <summary>
        /// Only this type's Name is used. It is compared case-insensitively with the Type of the
        /// User built from the request principal.
        /// </summary>
        private readonly Type machineType;

        /// <summary>
        /// 设备授权过滤器
        /// </summary>
        /// <param name="machineType">允许的设备类型</param>
        public AuthorizeFilter(Type machineType)
        {
            this.machineType = machineType;
        }

        /// <summary>
        /// 设备登录授权
        /// </summary>
        public static Task SetAuthorizedAsync<TMachine>(HttpContext httpContext, string id, string name, string roomStructId)
        {
            var principal = User.CreateCookiePrincipal<TMachine>(id, name, roomStructId);
            // Uses the cookie scheme registered in Startup, so later requests carry this principal
            // in the authentication cookie.
            return httpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var user = context.HttpContext.User;
            // A request is rejected when it is not authenticated or its type does not match. A
            // null Identity counts as not authenticated, because the check compares against true.
            if (user.Identity?.IsAuthenticated != true || new User(user).Type.EqualsIgnoreCase(this.machineType.Name) == false)
            {
                var result = new ApiResult<object> { Code = Code.NoLogined, Msg = "未登录操作" };
                // Setting Result skips the action and returns a NoLogined body with HTTP status
                // 401.
                context.Result = new ObjectResult(result) { StatusCode = StatusCodes.Status401Unauthorized };
            }
        }
    }

    /// <summary>
    /// 将异常转换为<see cref="ApiResult{T}"/>的过滤器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class ApiExceptionFilterAttribute : Attribute, IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var result = context.ActionDescriptor.CreateDeclaredResult<IApiResult>(new ApiResult<object>());
            // ArgumentException and its subclasses map to ParameterError, and every other
            // exception maps to ServiceError. In both cases the exception's message becomes Msg.
            result.Code = context.Exception is ArgumentException ? Code.ParameterError : Code.ServiceError;
            result.Msg = context.Exception.Message;
            context.Result = new ObjectResult(result);
            // Once handled, the exception no longer propagates and the client gets the error
            // result as a normal response, which is status 200 because no status code is set.
            context.ExceptionHandled = true;
        }
    }

    /// <summary>
    /// 表单不转换为json请求体的标记
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class FormToJsonIgnoreAttribute : Attribute
    {
    }
}
