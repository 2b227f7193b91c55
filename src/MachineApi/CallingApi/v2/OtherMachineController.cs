/*
 * Version 2 of the calling-API machine lists. One action returns the RoomEntranceMachine entries
 * under the caller's node, and the other returns the calling machines the caller can talk to. Both
 * read the caller from UserAccessor and finish with RoomStructService's room-segment ordering.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Application.RoomStructs;
using Core;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace MachineApi.Controllers.CallingApi.v2
{
    public class OtherMachineController : CallingApiController
    {
        private readonly RoomStructService structService;
        public OtherMachineController(RoomStructService structService)
        {
            this.structService = structService;
        }

        /// <summary>
        /// 获取室内机+卫生间机+水表
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/calling/roomEntranceMachines")]
        public async Task<ApiResult<RoomEntranceMachine[]>> GetIndoorMachineAsync()
        {
            var roomStructId = UserAccessor.User.RoomStructId;
            var indoorMachines = await this.structService.GetChildrenMachinesAsync<RoomEntranceMachine>(roomStructId);

            return await this.structService.OrderByRoomSegmentsAsync(indoorMachines);
        }

        /// <summary>
        /// 获取可通话主机(中心和上一级)
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/calling/callingMachines")]
        public async Task<ApiResult<CallingMachine[]>> GetCallingMachinesAsync([FromServices] RoomStructService roomStructService)
        {
            var id = this.UserAccessor.User.Id;
            var roomStructId = this.UserAccessor.User.RoomStructId;

            // Here the RoomStructService parameter does the lookups, while the
            // constructor-injected field does the final ordering.
            var parents = await roomStructService.GetParentsMachinesAsync<CallingMachine>(roomStructId);
            var children = await roomStructService.GetChildrenMachinesAsync<CallingMachine>(roomStructId);
            // The caller's own Id is filtered out before the Id-keyed Distinct, so a central
            // machine never lists itself. For example, if the caller sits in the children result,
            // it is dropped there.
            var machines = parents.Concat(children).Where(item => item.Id != id).Distinct(item => item.Id).ToArray();
            return await this.structService.OrderByRoomSegmentsAsync(machines);
        }


    }
}
