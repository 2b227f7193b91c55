/*
 * Gives room entrance units the devices tied to the same room structure node. Entrance machines
 * are returned with the local network setting from system configuration, and indoor machines are
 * returned as stored. Both queries filter on RoomStructId and read untracked entities.
 */
using Application.SysConfigs;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using QMapper;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.RoomEntranceApi.v1
{
    /// <summary>
    /// 小区机
    /// </summary>
    public class MachineController : ApiController
    {
        /// <summary>
        /// 获取同房屋的通行机
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="configService"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        [HttpGet("/api/roomentrance/roomentrancemachine/getall")]
        public async Task<ApiResult<RoomEntranceMachine[]>> GetRoomEntranceMachinesAsync([Required] string roomStructId,
            [FromServices] SysConfigService configService,
            [FromServices] SqlDbContext db)
        {
            // Because of AsNoTracking, the context does not track these entities, so the
            // LocalNetwork values set below stay in memory only.
            var machines = await db.RoomEntranceMachine
                .Where(item => item.RoomStructId == roomStructId)
                .AsNoTracking()
                .ToArrayAsync();

            // The setting is read once and shared by every machine in the result, rather than
            // fetched per machine.
            var network = await configService.GetLocalNetworkAsync();
            // With no matching machines, the loop does nothing and an empty array is returned.
            foreach (var machine in machines)
            {
                machine.LocalNetwork = network;
            }

            return machines;
        }

        /// <summary>
        /// 获取同房屋的室内机
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        [HttpGet("/api/roomentrance/indoormachine/getall")]
        public async Task<ApiResult<IndoorMachine[]>> GetIndoorMachinesAsync([Required] string roomStructId,
            [FromServices] SqlDbContext db)
        {
            // Unlike the entrance machines, these get no LocalNetwork value here.
            var machines = await db.IndoorMachine.Where(item => item.RoomStructId == roomStructId)
                .AsNoTracking()
                .ToArrayAsync();
            return machines;
        }
    }
}
