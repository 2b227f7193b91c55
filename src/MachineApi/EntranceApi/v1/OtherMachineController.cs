/*
 * Gives an entrance machine the devices it may call, all looked up from its room-structure node
 * through RoomStructService. These are the master indoor machines beneath the node and the calling
 * machines above and below it. Unlike the calling-API versions, neither list is reordered by room
 * segments.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Application.RoomStructs;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.EntranceApi.v1
{
    public class OtherMachineController : EntranceApiController
    {
        private readonly RoomStructService roomStructService;
        public OtherMachineController(RoomStructService roomStructService)
        {
            this.roomStructService = roomStructService;
        }

        /// <summary>
        /// 获取室内机(呼叫其他门口机)
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/entrance/indoormachine/getall")]
        public async Task<ApiResult<IndoorMachine[]>> GetIndoorMachinesAsync()
        {
            var roomStructId = UserAccessor.User.RoomStructId;
            // The predicate keeps only indoor machines whose IsMaster is true, so non-master
            // indoor machines are left out.
            return await this.roomStructService.GetChildrenMachinesAsync<IndoorMachine>(item => item.IsMaster, roomStructId);
        }

        /// <summary>
        /// 获取主机(呼叫主机)
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/entrance/callingmachine/getall")]
        public async Task<ApiResult<CallingMachine[]>> GetCallingMachinesAsync()
        {
            string structId = this.UserAccessor.User.RoomStructId;
            var parents = await this.roomStructService.GetParentsMachinesAsync<CallingMachine>(structId);
            var children = await this.roomStructService.GetChildrenMachinesAsync<CallingMachine>(structId);
            // Parents and children are joined and passed through Distinct keyed on Id, so a
            // calling machine found by both lookups appears only once.
            return parents.Concat(children).Distinct(item => item.Id).ToArray();
        }


    }
}
