/*
 * Logs a central machine in by matching account and password against the CallingMachine table. It
 * then attaches the local network setting to the result and registers the machine's Id, name and
 * room-structure node as the authorized identity on the HTTP context.
 */
using Application.RoomStructs;
using Application.SysConfigs;
using Domain.Dtos;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Domain;
using Microsoft.EntityFrameworkCore;
using Core;
namespace MachineApi.Controllers.CallingApi.v1
{
    [ApiExceptionFilter]
    [Produces("application/json")]
    public class CallingMachineController : ControllerBase
    {
        /// <summary>
        /// 中心机登录接口
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="configService"></param>
        /// <returns></returns>
        [Consumes("application/json", "text/json", "application/x-www-form-urlencoded", "multipart/form-data")]
        [HttpPost("/api/calling/system/login")]
        public async Task<ApiResult<CallingMachine>> LoginAsync([FromBody] LoginInfo loginInfo, [FromServices] SysConfigService configService, [FromServices] SqlDbContext db)
        {
            // AsNoTracking means the LocalNetwork value assigned below changes only the returned
            // object; nothing is written back to the database.
            var machine = await db.CallingMachine.AsNoTracking().FirstOrDefaultAsync(item => item.LoginAccount == loginInfo.Account && item.LoginPassword == loginInfo.Password);
            if (machine == null)
            {
                // When no row matches, the method throws instead of returning an error result, and
                // the message comes from the Resx resources.
                throw new ArgumentException(Resx.user_or_pwd_error);
            }
            machine.LocalNetwork = await configService.GetLocalNetworkAsync();

            //设置权限
            await AuthorizeFilter.SetAuthorizedAsync<CallingMachine>(this.HttpContext, machine.Id, machine.Name, machine.RoomStructId);

            return machine;
        }


    }
}
