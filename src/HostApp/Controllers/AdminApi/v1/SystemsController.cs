/*
 * Serves the application version and the admin login; it derives from ApiController with its own
 * adminapi route rather than from AdminApiController. Login hashes the submitted password, looks
 * up a matching enabled account and then records the authorization on the current HTTP context.
 */
using Core;
using Core.Web;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 系统控制器
    /// </summary>
    [Route("adminapi/[controller]")]
    public class SystemsController : ApiController
    {
        /// <summary>
        /// 获取系统版本
        /// </summary>
        /// <returns></returns>
        [HttpGet("version")]
        public ApiResult<string> GetVersion()
        {
            // The version is read from the assembly that contains this controller.
            return GetType().Assembly.GetName().Version.ToString();
        }


        /// <summary>
        /// 登录账号
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<UserInfo>> LoginAsync([FromServices] SqlDbContext db, LoginInfo loginInfo)
        {
            // The password is hashed before the query because stored passwords are compared as
            // hash strings.
            var password = System.Security.MD5.ComputeHashString(loginInfo.Password);
            // The read is untracked because the entity is only returned, never changed.
            var model = await db.UserInfo.AsNoTracking().Where(item => item.Account == loginInfo.Account && item.Password == password).FirstOrDefaultAsync();
            if (model == null)
            {
                // An unknown account and a wrong password give the same error, as both simply find
                // no row.
                return ApiResult.ParameterError<UserInfo>(Resx.user_or_pwd_error);
            }

            if (!model.Enable)
            {
                return ApiResult.ParameterError<UserInfo>(Resx.account_has_disable);
            }

            // Authorization is set only after the account has been found and confirmed enabled.
            await AuthorizeFilter.SetAuthorizedAsync(HttpContext, model);
            return model;
        }
    }
}
