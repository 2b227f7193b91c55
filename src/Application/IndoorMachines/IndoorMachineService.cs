/*
 * Manages indoor machines per room: paged views, single and batch adds with IP addresses from
 * IpManager, deletes, and promotion to master. Each change is saved to the database before
 * IpManager.SaveChanges persists the IP bookkeeping, and adds and deletes then push messages to
 * the machine ids from GetTargetIdsAsync. AddAsync refuses a second master in a room,
 * BatchAddAsync makes a master only for rooms that lack one, and ToMasterAsync demotes the room's
 * other masters.
 */
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Views;
using System.Linq.Expressions;
using Application.LocalMqtts;
using Application.LocalNetworks;
using Application.RoomStructs;
using QMapper;

namespace Application.IndoorMachines
{
    /// <summary>
    /// 室内机机数据服务
    /// </summary>
    public class IndoorMachineService : SqlDbContextService<IndoorMachine>
    {
        private readonly LocalMqttService mqttService;
        private readonly IpManager ipManager;
        private readonly RoomStructService roomStructService;

        public IndoorMachineService(SqlDbContext db, LocalMqttService mqttService, IpManager ipManager, RoomStructService roomStructService)
            : base(db)
        {
            this.mqttService = mqttService;
            this.ipManager = ipManager;
            this.roomStructService = roomStructService;
        }
        /// <summary>
        /// 获取室内机的json分页
        /// </summary>
        /// <param name="orderBy">排序</param>
        /// <param name="pageIndex">页码，从0开始</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="where">过滤</param>
        /// <returns></returns>
        public async Task<Core.Page<IndoorMachineView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<IndoorMachineView, bool>> where)
        {
            // Inner join on RoomStructId, so machines whose room structure is missing are left
            // out; filter and orderBy apply to IndoorMachineView fields.
            return await Db.IndoorMachine
                .Join(Db.RoomStruct,
                    im => im.RoomStructId,
                    rs => rs.Id,
                    (im, rs) => new IndoorMachineView
                    {
                        CreateTime = im.CreateTime,
                        RoomStructId = im.RoomStructId,
                        StructName = rs.Name,
                        LocalIp = im.LocalIp,
                        LastModifyTime = im.LastModifyTime,
                        IsMaster = im.IsMaster,
                        IM_ID = im.Id,
                        FullName = rs.FullName,
                        IsOnline = im.IsOnline,
                        KernelVersion = im.KernelVersion,
                        SoftwareVersion = im.SoftwareVersion
                    })
                .Where(where)
                .ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        ///  新增室内机，并发布更新
        /// </summary>
        public async Task<IndoorMachine> AddAsync( IndoorMachineInput input, string id = null)
        {
            var model = input.AsMap().To<IndoorMachine>();

            // An empty LocalIp takes the next address from IpManager; a supplied one is registered
            // with it as manually set instead.
            if (model.LocalIp.IsNullOrEmpty())
            {
                model.LocalIp = ipManager.Allocate();//分配ip
            }
            else
            {
                ipManager.AddManual(input.LocalIp);//登记手动指定的ip
            }

            // A second master in the same room is refused; non-master machines skip this query.
            if (model.IsMaster)//存在相同的主机
            {
                bool existsSameMaster = await Db.IndoorMachine.AnyAsync(item => item.RoomStructId == input.RoomStructId && item.IsMaster);
                if (existsSameMaster == true)
                {
                    throw new ArgumentException(Resx.duplicate_master);
                }
            }

            // The optional id parameter is used when given, otherwise a new Guid16 id.
            model.Id = id.NullThen(Guid16.NewGuid16().ToString());
            Db.IndoorMachine.Add(model);
            await Db.SaveChangesAsync();
            // IP bookkeeping is persisted only after the machine row has been saved.
            ipManager.SaveChanges();//保存ip分配结果

            var localMessage = new LocalMqttMessage { Data = model, Type = LocalMessageType.IM_AddOrUpdate };
            var targetLocalIds = await GetTargetIdsAsync(model);
            await mqttService.PushAsync(localMessage, targetLocalIds);

            return model;
        }


        /// <summary>
        /// 批量添加室内机，并发布更新
        /// </summary>
        /// <param name="roomStructIds"></param>
        /// <param name="subCount">从机数量</param>
        /// <returns></returns>
        public async Task<int> BatchAddAsync(string[] roomStructIds, int subCount = 0)
        {
            // Rooms that already have a master are read once, before any machine in this batch is
            // added.
            var existsMasterRoomIds = await Db.IndoorMachine.Where(item => item.IsMaster).Select(item => item.RoomStructId).ToArrayAsync();//获取存在主机的房间
            var pushMachines = new List<IndoorMachine>();
            foreach (var roomStructId in roomStructIds)//每个房间添加室内机
            {
                var machines = new List<IndoorMachine>();
                // Runs subCount + 1 times, e.g. subCount 2 gives three machines per room, each
                // with its own allocated IP.
                for (int i = 0; i <= subCount; i++)
                {
                    var machine = new IndoorMachine
                    {
                        Id = Guid16.NewGuid16().ToString(),
                        LocalIp = ipManager.Allocate(),
                        RoomStructId = roomStructId,
                    };
                    machines.Add(machine);
                }

                // The first machine becomes master only in rooms without one; only these new
                // masters are pushed, and the other new machines are saved without any message.
                if (existsMasterRoomIds.Contains(roomStructId) == false)//没有主机
                {
                    var firstMachine = machines.First();
                    firstMachine.IsMaster = true;//主机
                    pushMachines.Add(firstMachine);//通知该机器
                }
                Db.IndoorMachine.AddRange(machines);
            }
            // The count is the number of rows written across all rooms.
            var count = await Db.SaveChangesAsync();
            ipManager.SaveChanges();//保存ip分配结果


            foreach (var master in pushMachines)
            {
                var targetLocalIds = await GetTargetIdsAsync(master);
                var localMessage = new LocalMqttMessage { Type = LocalMessageType.IM_AddOrUpdate, Data = master };
                await mqttService.PushAsync(localMessage, targetLocalIds);
            }
            return count;
        }


        /// <summary>
        ///  删除室内机
        /// </summary>
        public async Task<int> DeleteAsync(params string[] ids)
        {
            // Messages are collected first and sent only after the save, so devices hear of a
            // delete once it is committed; targets are resolved while the removed entity is still
            // at hand.
            var messages = new List<(LocalMqttMessage, string[])>();
            foreach (var id in ids)
            {
                var model = await Db.IndoorMachine.RemoveAsync(id);
                if (model != null)
                {
                    // The removed machine's IP goes back to IpManager; an id with no machine is
                    // skipped.
                    ipManager.Return(model.LocalIp);
                    var targetLocalIds = await GetTargetIdsAsync(model);
                    var localMessage = new LocalMqttMessage { Data = new DeleteKey(id), Type = LocalMessageType.IM_Delete };
                    messages.Add((localMessage, targetLocalIds));
                }
            }
            var count = await Db.SaveChangesAsync();
            foreach (var (localMessage, targetLocalIds) in messages)
            {
                await mqttService.PushAsync(localMessage, targetLocalIds);
            }
            // The returned IPs are persisted after the pushes.
            ipManager.SaveChanges();//保存ip分配结果
            return count;
        }

        /// <summary>
        /// 获取所有需要推送的机器id
        /// </summary>
        private async Task<string[]> GetTargetIdsAsync(IndoorMachine machine)
        {
            // Calling machines above the room and the room's own entrance machines are always
            // targeted; entrance machines above the room are added only when this machine is
            // master.
            var callingIds = await roomStructService.GetParentsMachineIdsAsync<CallingMachine>(new[] { machine.RoomStructId });
            var roomEntranceIds = await Db.RoomEntranceMachine.Where(item => item.RoomStructId == machine.RoomStructId).Select(item => item.Id).ToArrayAsync();

            var entranceIds = machine.IsMaster
                ? await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(new[] { machine.RoomStructId })
                : Array.Empty<string>();

            // Concatenated without removing repeats.
            return entranceIds.Concat(callingIds).Concat(roomEntranceIds).ToArray();
        }

        /// <summary>
        /// 将室内机转为主机
        /// </summary>
        public async Task ToMasterAsync(string id)
        {
            // An unknown id returns without changes.
            var model = await Db.IndoorMachine.FindAsync(id);
            if (model == null)
            {
                return;
            }
            // Every other master in the same room is demoted, so after the single save this
            // machine is the room's only master; no message is pushed.
            var siblings = await Db.IndoorMachine
                .Where(item => item.Id != id && item.RoomStructId == model.RoomStructId && item.IsMaster)
                .ToArrayAsync();

            model.IsMaster = true;
            foreach (var sibling in siblings)
            {
                sibling.IsMaster = false;
            }

            await Db.SaveChangesAsync();
        }
    }
}
