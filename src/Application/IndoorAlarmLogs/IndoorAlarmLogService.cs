/*
 * Records indoor-machine alarms and tells the calling machines above the alarm's room about them.
 * AddAsync saves a new log and pushes IndoorAlarm_Invoke; HandleAlarmAsync stamps the first
 * handler and pushes IndoorAlarm_Handled to the other calling machines. Both save before looking
 * up recipients through RoomStructService.
 */
using Application.LocalMqtts;
using Domain;
using Domain.Logs;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Application.IndoorAlarmLogs
{
    /// <summary>
    /// 室内机报警服务
    /// </summary>
    public class IndoorAlarmLogService : SqlDbContextService<IndoorAlarmLog>
    {
        private readonly Application.RoomStructs.RoomStructService roomStructService;
        private readonly LocalMqttService mqttService;

        public IndoorAlarmLogService(SqlDbContext db, Application.RoomStructs.RoomStructService roomStructService, LocalMqttService mqttService)
            : base(db)
        {
            this.roomStructService = roomStructService;
            this.mqttService = mqttService;
        }


        /// <summary>
        /// 新增报警，异步
        /// </summary>
        /// <returns>返回发布任务</returns>
        public async Task<bool> AddAsync(IndoorAlarmInput input)
        {
            // The room's full name is copied into the log at creation and is null if no room
            // structure has the id; Handler and HandleTime start null, marking the alarm as
            // unhandled.
            var model = new IndoorAlarmLog
            {
                Id = Guid16.NewGuid16().ToString(),
                AlarmMessage = input.AlarmMessage,
                AlarmType = input.AlarmType,
                CreateTime = DateTime.Now,
                Handler = null,
                HandleTime = null,
                RoomStructId = input.RoomStructId,
                RoomStructFullName = await Db.RoomStruct.Where(item => item.Id == input.RoomStructId).Select(item => item.FullName).FirstOrDefaultAsync()
            };

            Db.IndoorAlarmLog.Add(model);
            await Db.SaveChangesAsync();

            // Recipients are the calling machines found for the room's parent structures.
            var callingIds = await roomStructService.GetParentsMachineIdsAsync<CallingMachine>(new[] { input.RoomStructId });
            var localMessage = new LocalMqttMessage<IndoorAlarmLog>
            {
                Data = model,
                Type = LocalMessageType.IndoorAlarm_Invoke
            };
            await mqttService.PushAsync(localMessage, callingIds);
            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>
        /// 处理报警
        /// </summary>
        public async Task<bool> HandleAlarmAsync(IndoorAlarmHandleInput input)
        {
            var model = await FindAsync(input.AlarmLogId);
            if (model == null)
            {
                // An unknown alarm id gives false, with no save and no push.
                return false;
            }
            // Only the first handling is recorded; later calls keep the original handler and time
            // but still broadcast the stored state.
            if (model.HandleTime == null)
            {
                model.HandleTime = DateTime.Now;
                model.Handler = input.Handler;
                await Db.SaveChangesAsync();
            }

            var callingIds = await roomStructService.GetParentsMachineIdsAsync<CallingMachine>(new[] { model.RoomStructId });
            // The machine that reported the handling is left out of the recipients.
            var receiveIds = callingIds.Where(item => item != input.MachineId).ToArray();//阻止重复处理

            var localMessage = new LocalMqttMessage<IndoorAlarmLog>
            {
                Data = model,
                Type = LocalMessageType.IndoorAlarm_Handled
            };
            await mqttService.PushAsync(localMessage, receiveIds);

            return true;
        }
    }
}
