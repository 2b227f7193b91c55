/*
 * Records an alarm raised by the calling device and notifies related calling machines over local
 * MQTT, and can later attach an image to a stored alarm. AddAsync fills server-side fields from
 * the current user, saves, then pushes the saved record; UpdateImageAsync is a separate step keyed
 * by the returned Id and returns null without saving when that Id is unknown.
 */
using Domain;
using Domain.Logs;
using QMapper;
using System.Threading.Tasks;
using Principal;
using Domain.Models;
using Application.LocalMqtts;
using MQTTnet;
using Microsoft.EntityFrameworkCore;
using Application.RoomStructs;
using System;

namespace Application.Logs
{
    /// <summary>
    /// 报警日志服务
    /// </summary>
    public class AlarmLogService : SqlDbContextService<AlarmLog>
    {
        private readonly IUserAccessor userAccessor;
        private readonly LocalMqttService mqttService;
        private readonly RoomStructService structService;

        public AlarmLogService(SqlDbContext db, IUserAccessor userAccessor, LocalMqttService mqttService, RoomStructService structService) : base(db)
        {
            this.userAccessor = userAccessor;
            this.mqttService = mqttService;
            this.structService = structService;
        }

        /// <summary>
        /// 添加报警日志
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<AlarmLog> AddAsync(AlarmLogInput input)
        {
            // Only AlarmType and AlarmTime come from the input; the Id, creation time and machine
            // fields are set here from the authenticated caller, whose User.Id is stored as
            // MachineId.
            var log = Map.AsMap(input).To<AlarmLog>();
            log.Id = Guid16.NewGuid16().ToString();
            log.CreateTime = System.DateTime.Now;
            log.MachineId = this.userAccessor.User.Id;
            log.MachineName = this.userAccessor.User.Name;
            this.Db.AlarmLog.Add(log);
            await this.Db.SaveChangesAsync();
            // Recipients are the CallingMachine ids the struct service resolves from the caller's
            // RoomStructId; the push comes after the save so the message carries the stored
            // record.
            var machineIds = await this.structService.GetParentsMachineIdsAsync<CallingMachine>(new string[] { this.userAccessor.User.RoomStructId });
            var msg = new LocalMqttMessage<AlarmLog> { Data = log, Type = LocalMessageType.Alarm_Invoke };
            await this.mqttService.PushAsync(msg, machineIds);
            return log;
        }

        public async Task<AlarmLog> UpdateImageAsync(string id, Uri imageSrc)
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
