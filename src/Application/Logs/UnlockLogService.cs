/*
 * Records door-unlock events reported by a device and pushes each saved record to the indoor
 * machines of the affected house over local MQTT. AddAsync stamps the Id, creation time and caller
 * identity before saving; UpdateImageAsync later attaches an image URI and returns null without
 * saving when the Id is unknown.
 */
using Domain;
using Domain.Logs;
using QMapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using Application.LocalMqtts;
using Microsoft.EntityFrameworkCore;
using Principal;

namespace Application.Logs
{
    /// <summary>
    /// 开门日志服务
    /// </summary>
    public class UnlockLogService : SqlDbContextService<UnlockLog>
    {
        /// <summary>
        /// Mqtt服务
        /// </summary>
        private readonly LocalMqttService mqttService;

        /// <summary>
        /// 用户访问器
        /// </summary>
        private readonly IUserAccessor userAccessor;

        public UnlockLogService(SqlDbContext db, LocalMqttService mqttService, IUserAccessor userAccessor) : base(db)
        {
            this.mqttService = mqttService;
            this.userAccessor = userAccessor;
        }

        /// <summary>
        /// 添加开门日志
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public async Task<UnlockLog> AddAsync(UnlockLogInput log)
        {
            var model = Map.AsMap(log).To<UnlockLog>();
            model.Id = Guid16.NewGuid16().ToString();
            model.CreateTime = System.DateTime.Now;
            model.MachineId = this.userAccessor.User.Id;
            model.MachineName = this.userAccessor.User.Name;
            Db.UnlockLog.Add(model);
            await Db.SaveChangesAsync();
            // Recipients come from HouseRoom rows with the record's HouseId, joined to
            // IndoorMachine on RoomStructId: a house with two rooms, each holding one indoor
            // machine, yields two ids. The query runs after the save, so the push follows a
            // committed record.
            var machineIds = await Db.HouseRoom.Where(item => item.HouseId == model.HouseId).Join(Db.IndoorMachine, hr => hr.RoomStructId, machine => machine.RoomStructId, (hr, machine) => machine.Id).ToArrayAsync();
            var msg = new LocalMqttMessage<UnlockLog> { Data = model, Type = LocalMessageType.EM_Unlock_Invoke };
            await this.mqttService.PushAsync(msg, machineIds);
            return model;
        }

        public async Task<UnlockLog> UpdateImageAsync(string id, System.Uri imageSrc)
        {
            var log = await base.FindAsync(id);
            if (log is not null)
            {
                log.ImageSrc = imageSrc.ToString();
                _ = await this.Db.SaveChangesAsync();
            }
            return log;
        }
    }
}
