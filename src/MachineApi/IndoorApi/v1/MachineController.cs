/*
 * Serves the HTTP endpoints that indoor units call to find their own record and to list the
 * machines tied to a room structure. GetIndoorMachineAsync maps the incoming full name through the
 * monitored options and resolves it to a room id. Under a per-room async lock it then loads that
 * room's master or non-master units and, when there are several, binds the caller's num to a unit.
 * The list endpoints read through the context or the room-structure service, and indoor-unit
 * results get the local network value from the config service set on the returned objects.
 */
namespace MachineApi.Controllers.IndoorApi.v1
{
    using Application.IndoorMachines;
    using Application.RoomStructs;
    using Application.SysConfigs;
    using Core.Extensions;
    using Domain;
    using Domain.Models;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Options;
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// 室内机控制器
    /// </summary>
    public class MachineController : ApiController
    {
        /// <summary>
        /// Static, so one lock object per room id is shared by every controller instance and
        /// request; nothing in this file removes entries.
        /// </summary>
        private static readonly ConcurrentCache<string, AsyncRoot> asynRootCache = new();
        private readonly SqlDbContext db;
        private readonly IndoorMachineService indoorService;
        private readonly SysConfigService configService;
        private readonly RoomStructService structService;

        /// <summary>
        /// 室内机控制器
        /// </summary>
        /// <param name="db"></param>
        /// <param name="indoorService"></param>
        /// <param name="configService"></param>
        /// <param name="structService"></param>
        public MachineController(
            SqlDbContext db,
            IndoorMachineService indoorService,
            SysConfigService configService,
            RoomStructService structService)
        {
            this.db = db;
            this.indoorService = indoorService;
            this.configService = configService;
            this.structService = structService;
        }

        /// <summary>
        /// 获取或添加室内机
        /// </summary>
        /// <param name="roomStructFullName"></param>
        /// <param name="isMaster"></param>
        /// <param name="num"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        [HttpGet("/api/indoor/indoormachine")]
        public async Task<ApiResult<IndoorMachine>> GetIndoorMachineAsync(
            [Required] string roomStructFullName,
            [Required] bool isMaster,
            [Required] string num,
            [FromServices] IOptionsMonitor<FullNameMapOptions> options)
        {
            // CurrentValue is read on each call, so reloaded mapping options take effect without a
            // restart.
            var fullName = options.CurrentValue.MapFullName(roomStructFullName);
            var roomStructId = await this.db.RoomStruct
                .Where(item => item.IsRoom && item.FullName == fullName)
                .Select(item => item.Id)
                .FirstOrDefaultAsync();
            // FirstOrDefaultAsync yields null when no row has IsRoom set with an exactly matching
            // name, and the endpoint then returns null.
            if (roomStructId == null)
            {
                return null;
            }

            // 此处加锁：确保只有一个室内机第一次上线并获取时才进行绑定
            using var @lock = await asynRootCache.GetOrAdd(roomStructId, _ => new AsyncRoot()).LockAsync();

            // Loaded inside the lock and tracked, so the Num assignment below can be persisted by
            // SaveChangesAsync.
            var machines = await this.db.IndoorMachine
                .Where(item => item.RoomStructId == roomStructId && item.IsMaster == isMaster)
                .ToArrayAsync();
            // A room with no unit of the requested role returns null.
            if (machines.Length == 0)
            {
                return null;
            }

            var localNetwork = await this.configService.GetLocalNetworkAsync();

            // With a single unit, num is neither compared nor stored, so any caller for that room
            // and role receives it.
            if (machines.Length == 1)
            {
                var machine = machines[0];
                machine.LocalNetwork = localNetwork;
                return machine;
            }
            else
            {
                // Example: the units have Num "1" and null, and the caller sends "2". No unit
                // matches, so the null one is claimed, its Num is set to "2" and saved, and the
                // next call with "2" matches directly. If every unit already has a Num and none
                // matches, null is returned. The lock keeps two first-time callers from claiming
                // the same unassigned unit.
                var machine = machines.Where(item => item.Num == num).FirstOrDefault();
                if (machine == null)
                {
                    machine = machines.Where(item => item.Num == null).FirstOrDefault();
                    if (machine != null)
                    {
                        machine.Num = num;
                        await this.db.SaveChangesAsync();
                    }
                }

                if (machine != null)
                {
                    // Set after the save, so this request never writes it.
                    machine.LocalNetwork = localNetwork;
                }

                return machine;
            }
        }

        /// <summary>
        /// 获取室内机列表
        /// </summary>
        /// <param name="roomStructId">户型id</param>
        /// <returns></returns>
        [HttpGet("/api/indoor/indoormachine/getall")]
        public async Task<ApiResult<IndoorMachine[]>> GetIndoorMachinesAsync([Required] string roomStructId)
        {
            // AsNoTracking means setting LocalNetwork only changes the returned objects. An
            // unknown id yields an empty array.
            var machines = await this.db.IndoorMachine.Where(item => item.RoomStructId == roomStructId).AsNoTracking().ToArrayAsync();
            var localNetwork = await this.configService.GetLocalNetworkAsync();
            foreach (var machine in machines)
            {
                machine.LocalNetwork = localNetwork;
            }
            return machines;
        }

        /// <summary>
        /// 获取门口机列表
        /// </summary>
        /// <param name="roomStructId">户型id</param>
        /// <returns></returns>
        [HttpGet("/api/indoor/entrancemachine/getall")]
        public async Task<ApiResult<EntranceMachine[]>> GetEntranceMachinesAsync([Required] string roomStructId)
        {
            // Fetched through the room-structure service for the single given id and then ordered
            // by that same service; the calling-machine endpoint follows the same two steps.
            var machines = await this.structService.GetParentsMachinesAsync<EntranceMachine>(new[] { roomStructId });
            return await this.structService.OrderByRoomSegmentsAsync(machines);
        }

        /// <summary>
        /// 获取围墙机列表
        /// </summary>
        /// <param name="roomStructId">户型id</param>
        /// <returns></returns>
        [HttpGet("/api/indoor/callingmachine/getall")]
        public async Task<ApiResult<CallingMachine[]>> GetCallingMachinesAsync([Required] string roomStructId)
        {
            var machines = await this.structService.GetParentsMachinesAsync<CallingMachine>(new[] { roomStructId });
            return await this.structService.OrderByRoomSegmentsAsync(machines);
        }

        /// <summary>
        /// 获取住户门口机列表
        /// </summary>
        /// <param name="roomStructId">户型id</param>
        /// <returns></returns>
        [HttpGet("/api/indoor/roomentrancemachine/getall")]
        public async Task<ApiResult<RoomEntranceMachine[]>> GetRoomEntranceMachinesAsync([Required] string roomStructId)
        {
            // Read directly by RoomStructId rather than through the room-structure service.
            var machines = await this.db.RoomEntranceMachine.Where(item => item.RoomStructId == roomStructId).AsNoTracking().ToArrayAsync();
            return machines;
        }

        /// <summary>
        /// 室内机转为主机
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("/api/indoor/indoormachine/master")]
        public async Task<ApiResult<bool>> ToMasterAsync([Required] string id)
        {
            // Returns true whenever the service call completes; any exception it throws propagates
            // to the caller.
            await this.indoorService.ToMasterAsync(id);
            return true;
        }
    }
}
