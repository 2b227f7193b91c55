/*
 * Manages calling machine records and keeps the local IP pool and related devices in step with
 * each change. Add and update allocate or register the machine's IP before saving. A delete that
 * finds a record returns the IP afterwards. Each change is saved to the database, the IpManager is
 * persisted, and a local MQTT message is pushed to the machines related to the machine's room
 * structure, found by GetTargetIdsAsync. GetPageViewAsync joins machines with their room
 * structures for paged listing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Application.LocalMqtts;
using Application.LocalNetworks;
using Application.RoomStructs;
using Core;
using Domain;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using QMapper;

namespace Application.CallingMachines
{
    /// <summary>
    /// 呼叫机服务
    /// </summary>
    public class CallingMachineService : SqlDbContextService<CallingMachine>
    {
        private readonly LocalMqttService mqttService;
        private readonly IpManager ipManager;
        private readonly RoomStructService roomStructService;

        public CallingMachineService(
            SqlDbContext db,
            LocalMqttService mqttService,
            IpManager ipManager,
            RoomStructService roomStructService)
            : base(db)
        {
            this.mqttService = mqttService;
            this.ipManager = ipManager;
            this.roomStructService = roomStructService;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="orderBy"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public async Task<Page<CallingMachineView>> GetPageViewAsync(string? orderBy, int pageIndex, int pageSize, Expression<Func<CallingMachineView, bool>> where)
        {
            // Inner join, so machines whose RoomStructId matches no room structure are left out of
            // the page. The where filter runs on the projected view, so callers can filter on
            // structure names as well as machine fields.
            return await this.Db.CallingMachine
                 .Join(this.Db.RoomStruct, cm => cm.RoomStructId, rs => rs.Id, (cm, rs) => new CallingMachineView
                 {
                     CreateTime = cm.CreateTime,
                     RoomStructId = cm.RoomStructId,
                     StructName = rs.Name,
                     LocalIp = cm.LocalIp,
                     LastModifyTime = cm.LastModifyTime,
                     FullName = rs.FullName,
                     Name = cm.Name,
                     CM_Id = cm.Id,
                     LoginAccount = cm.LoginAccount,
                     LoginPassword = cm.LoginPassword,
                     IsOnline = cm.IsOnline
                 })
                 .Where(where)
                 .ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        /// 添加信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private async Task<CallingMachine> AddAsync(CallingMachine model)
        {
            // An empty IP lets the manager allocate an address, and a given IP is registered with
            // the manager as manually set.
            if (model.LocalIp.IsNullOrEmpty())
            {
                model.LocalIp = this.ipManager.Allocate();
            }
            else
            {
                this.ipManager.AddManual(model.LocalIp);
            }

            // The id is generated here, so any id from the mapped input is overwritten.
            model.Id = Guid16.NewGuid16().ToString();
            this.Db.CallingMachine.Add(model);
            await this.Db.SaveChangesAsync();
            // IP pool changes are persisted only after the database save has returned.
            this.ipManager.SaveChanges();


            // mqtt
            var machineIds = await this.GetTargetIdsAsync(model.RoomStructId);
            var mqttmessage = new LocalMqttMessage
            {
                Type = LocalMessageType.CM_AddOrUpdate,
                Data = model
            };
            // Pushes the saved entity itself, including the generated Id and the allocated IP, to
            // the related machines.
            await this.mqttService.PushAsync(mqttmessage, machineIds);

            return model;
        }

        public async Task<CallingMachine> AddAsync(CallingMachineInput input)
        {
            // Maps the input onto a new entity, then uses the private add path that assigns the IP
            // and id and sends the MQTT message.
            var model = input.AsMap().To<CallingMachine>();
            return await this.AddAsync(model);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync(string id, CallingMachineEdit input)
        {
            var model = await this.Db.CallingMachine.FindAsync(id);
            if (model == null)
            {
                return false;
            }

            // An empty IP in the edit gets a newly allocated address. A changed IP returns the old
            // address and registers the new one. An unchanged IP leaves the pool untouched.
            if (input.LocalIp.IsNullOrEmpty())
            {
                input.LocalIp = this.ipManager.Allocate();
            }
            else if (input.LocalIp != model.LocalIp)
            {
                this.ipManager.Return(model.LocalIp);
                this.ipManager.AddManual(input.LocalIp);
            }

            // Copies the edit, including any newly allocated LocalIp, onto the tracked entity so
            // the save writes it.
            input.AsMap().To(model);
            model.LastModifyTime = DateTime.Now;

            var r = await this.Db.SaveChangesAsync();
            this.ipManager.SaveChanges();


            // mqtt
            var machineIds = await this.GetTargetIdsAsync(model.RoomStructId);
            var mqttmessage = new LocalMqttMessage
            {
                Type = LocalMessageType.CM_AddOrUpdate,
                Data = model
            };
            // The machine's own id is appended, so it also receives its updated record.
            await this.mqttService.PushAsync(mqttmessage, machineIds.Append(model.Id).ToArray());
            return r > 0;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(string id)
        {
            // Removal is saved before any messages go out.
            var model = await this.Db.CallingMachine.RemoveAsync(id);
            var r = await this.Db.SaveChangesAsync();


            // Messages and IP release happen only when a record with this id existed. The method
            // returns the saved row count either way.
            if (model != null)
            {
                var machineIds = await this.GetTargetIdsAsync(model.RoomStructId);
                // Delete messages carry only the id, not the entity.
                var mqttmessage = new LocalMqttMessage
                {
                    Data = new DeleteKey(id),
                    Type = LocalMessageType.CM_Delete
                };
                await this.mqttService.PushAsync(mqttmessage, machineIds);
                this.ipManager.Return(model.LocalIp);
                this.ipManager.SaveChanges();
            }

            return r;
        }

        /// <summary>
        /// 获取目标ids
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <returns></returns>
        private async Task<string[]> GetTargetIdsAsync(string roomStructId)
        {
            // Entrance machines are collected both below and above the structure, so entrances at
            // either level hear about the change.
            var entranceIdsChildren = await roomStructService.GetChildrenMachineIdsAsync<EntranceMachine>(new[] { roomStructId });
            var entranceIdsParents = await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(new[] { roomStructId });
            var entranceIds = entranceIdsChildren.Concat(entranceIdsParents);
            // Indoor and room entrance machines are taken only from the structure's children.
            var indoorIds = await roomStructService.GetChildrenMachineIdsAsync<IndoorMachine>(new[] { roomStructId });
            var rmIds = await roomStructService.GetChildrenMachineIdsAsync<RoomEntranceMachine>(new[] { roomStructId });

            // Calling machines, like entrance machines, are collected in both directions.
            var cmIdChildren = await roomStructService.GetChildrenMachineIdsAsync<CallingMachine>(new[] { roomStructId });
            var cmIdparent = await roomStructService.GetParentsMachineIdsAsync<CallingMachine>(new[] { roomStructId });

            // Concat keeps duplicates, so a machine found by more than one lookup appears more
            // than once in the target list.
            return entranceIds.Concat(indoorIds).Concat(rmIds).Concat(cmIdChildren).Concat(cmIdparent).ToArray();
        }
    }
}
