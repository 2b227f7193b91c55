/*
 * Base for admin API controllers: routes them under adminapi, applies the exception and
 * authorization filters, and resolves the user accessor from each request's services.
 */
using Core.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Principal;

namespace HostApp.Controllers
{
    /// <summary>
    /// 管理员认证api控制器
    /// </summary>
    [Route("adminapi/[controller]")]
    [ExceptionTransformFilter]
    [AuthorizeFilter]
    public abstract class AdminApiController : ApiController
    {
        protected IUserAccessor UserAccessor
        {
            get => this.HttpContext.RequestServices.GetService<IUserAccessor>();
        }
    }
}
