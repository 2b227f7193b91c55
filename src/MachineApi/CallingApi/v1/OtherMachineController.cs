/*
 * Lists entrance machines and indoor machines around the requesting calling machine's node in the
 * room structure. Each action reads the node Id from the authorized user, queries
 * RoomStructService, and orders the result by room segments through the same service.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Application.RoomStructs;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace MachineApi.Controllers.CallingApi.v1
{
    public class OtherMachineController : CallingApiController
    {
        private readonly RoomStructService structService;
        public OtherMachineController(RoomStructService structService)
        {
            this.structService = structService;
        }

        /// <summary>
        /// 获取所有门口机
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/calling/entrancemachine/getall")]
        public async Task<ApiResult<EntranceMachine[]>> GetEntranceMachinesAsync()
        {
            // RoomStructId is the node stored for the caller at login, and both lookups below are
            // made relative to it.
            var roomStructId = UserAccessor.User.RoomStructId;
            var parents = await this.structService.GetParentsMachinesAsync<EntranceMachine>(roomStructId);
            var children = await this.structService.GetChildrenMachinesAsync<EntranceMachine>(roomStructId);
            // Entrance machines are gathered from above and below the node, and the union goes
            // through Distinct keyed on Id so a machine found by both lookups is returned once.
            var machines = parents.Concat(children).Distinct(item => item.Id);

            return await this.structService.OrderByRoomSegmentsAsync(machines);
        }

        /// <summary>
        /// 获取室内机
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/calling/indoormachine/getall")]
        public async Task<ApiResult<IndoorMachine[]>> GetIndoorMachineAsync()
        {
            var roomStructId = UserAccessor.User.RoomStructId;
            // Indoor machines come only from beneath the node, never from its parents.
            var indoorMachines = await this.structService.GetChildrenMachinesAsync<IndoorMachine>(roomStructId);

            return await this.structService.OrderByRoomSegmentsAsync(indoorMachines);
        }
    }
}
