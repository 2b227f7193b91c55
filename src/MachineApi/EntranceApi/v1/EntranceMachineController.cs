/*
 * Handles entrance machine login and self-editing. LoginAsync matches the posted account and
 * password against stored machines, attaches the system's local network setting and records the
 * machine id, name and room struct id in the HTTP context through AuthorizeFilter. EditAsync
 * carries the AuthorizeFilter for EntranceMachine, so that login has to happen first; it resolves
 * the machine from IUserAccessor, applies the posted form fields and saves.
 */
using Application.SysConfigs;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Principal;
using QMapper;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v1
{
    [ApiExceptionFilter, Produces("application/json")]
    public class EntranceMachineController : ControllerBase
    {
        /// <summary>
        /// 系统登录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="configService"></param>
        /// <param name="loginInfo">登录信息</param>
        /// <returns></returns>
        [HttpPost("/api/entrance/system/login"), Consumes("application/json", "text/json", "application/x-www-form-urlencoded", "multipart/form-data")]
        public async Task<ApiResult<EntranceMachine>> LoginAsync([FromServices] SqlDbContext db, [FromServices] SysConfigService configService, [FromBody] LoginInfo loginInfo)
        {
            // 验证账号
            var machine = await db.EntranceMachine.Where(item => item.LoginAccount == loginInfo.Account
                        && item.LoginPassword == loginInfo.Password)
                .AsNoTracking()
                .FirstOrDefaultAsync();
            // When no machine matches both account and password, the request fails with the
            // resource error message instead of returning a null result.
            if (machine is null)
                throw new System.ArgumentException(Resx.user_or_pwd_error);
            // The machine was loaded without tracking, so LocalNetwork is filled in only for the
            // response and nothing is written back.
            machine.LocalNetwork = await configService.GetLocalNetworkAsync();
            // 设置一个登录Token，表示已经验证过
            await AuthorizeFilter.SetAuthorizedAsync<EntranceMachine>(HttpContext, machine.Id, machine.Name, machine.RoomStructId);
            return machine;
        }

        /// <summary>
        /// 编辑自身信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userAccessor"></param>
        /// <returns></returns>
        [Consumes("application/x-www-form-urlencoded", "multipart/form-data"), AuthorizeFilter(typeof(EntranceMachine)), FormToJsonIgnore, HttpPost("/api/entrance/self/edit")]
        public async Task<ApiResult<bool>> EditAsync([FromForm] EntranceMachine model, [FromServices] IUserAccessor userAccessor, [FromServices] SqlDbContext db)
        {
            // 尝试查询数据
            var local = await db.EntranceMachine.FindAsync(userAccessor.User.Id);

            // 修改属性值
            Map.AsMap(model, Request.Form.Keys.ToArray()).Ignore(item => item.Id).To(local);

            // 如果存在重复的门牌号，则需要进行处理
            var machine = await db.EntranceMachine.Where(item => model.Num != null && item.Id != local.Id && item.Num == model.Num)
                .ToArrayAsync();
            // Keeps door numbers unique: every other machine already holding the posted Num loses
            // both its Num and its Code. When the posted Num is null, the query condition is false
            // and the loop runs zero times.
            foreach (var item in machine)
            {
                item.Num = null;
                item.Code = null;
            }

            // 保存数据
            await db.SaveChangesAsync();
            // A single SaveChangesAsync writes this machine's mapped fields and the cleared
            // duplicates together, because both were loaded as tracked entities.
            return true;
        }
    }
}
