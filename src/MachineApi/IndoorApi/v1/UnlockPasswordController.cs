/*
 * Lets an indoor unit set its room's unlock password, identifying the unit by the request's remote
 * IP address rather than by a parameter.
 */
namespace MachineApi.Controllers.IndoorApi.v1
{
    using Application.IndoorMachines;
    using Application.RoomStructs;
    using Domain.Models;
    using Microsoft.AspNetCore.Mvc;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// 开锁密码控制器
    /// </summary>
    public class UnlockPasswordController : ApiController
    {
        private readonly IndoorMachineService indoorMachineService;
        private readonly RoomStructService roomStructService;

        /// <summary>
        /// 开锁密码控制器
        /// </summary>
        /// <param name="indoorMachineService"></param>
        /// <param name="roomStructService"></param>
        public UnlockPasswordController(IndoorMachineService indoorMachineService, RoomStructService roomStructService)
        {
            this.indoorMachineService = indoorMachineService;
            this.roomStructService = roomStructService;
        }

        /// <summary>
        /// 设置开锁密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        [HttpPost("/api/UnlockPassword/SetUnlockPassword")]
        public async Task<ApiResult<bool>> SetUnlockPasswordAsync(string password)
        {
            var ip = this.HttpContext.Connection.RemoteIpAddress.MapToIPv4().ToString();
            // Takes the unit whose LocalIp equals that string; a caller with no match gets an
            // ArgumentException.
            var machine = await this.indoorMachineService.FindAsync(item => item.LocalIp == ip);
            if (machine == null)
            {
                throw new ArgumentException("室内机使用的ip地址无效");
            }

            // The password is passed through unchanged and applied to the room structure the
            // matched unit belongs to.
            return await this.roomStructService.SetUnlockPasswordAsync(machine.RoomStructId, password);
        }
    }
}
