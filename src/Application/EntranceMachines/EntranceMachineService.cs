/*
 * Manages entrance machine records and keeps related devices informed. Each add, update or delete
 * keeps the IpManager's local addresses in step, saving it after the database. When remote
 * intercom is enabled in SysConfig, machines that use intercom get an IoT account. Every change is
 * pushed as a local MQTT message to the calling machines above and below the machine's room
 * structure and to the indoor machines below it. Adding also links the machine to every house
 * found under its room structure.
 */
using Application.Iots;
using Application.LocalMqtts;
using Application.LocalNetworks;
using Application.RoomStructs;
using Core;
using Domain;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using QMapper;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application.EntranceMachines
{
    public class EntranceMachineService : SqlDbContextService<EntranceMachine>
    {
        private readonly IpManager ipManager;
        private readonly LocalMqttService mqttService;
        private readonly IIotApi iotApi;
        private readonly RoomStructService roomStructService;

        public EntranceMachineService(SqlDbContext db, IpManager ipManager, LocalMqttService mqttService, IIotApi iotApi, RoomStructService roomStructService) : base(db)
        {
            this.ipManager = ipManager;
            this.mqttService = mqttService;
            this.iotApi = iotApi;
            this.roomStructService = roomStructService;
        }

        public async Task<Page<EntranceMachineView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<EntranceMachineView, bool>> where)
        {
            // An inner join, so machines whose RoomStructId matches no room structure are left
            // out; the filter runs on the projected view and can use StructName and FullName.
            return await Db.EntranceMachine.Join(Db.RoomStruct,
                em => em.RoomStructId,
                rs => rs.Id,
                (em, rs) => new EntranceMachineView
                {
                    CreateTime = em.CreateTime,
                    RoomStructId = em.RoomStructId,
                    StructName = rs.Name,
                    LocalIp = em.LocalIp,
                    LastModifyTime = em.LastModifyTime,
                    FullName = rs.FullName,
                    Name = em.Name,
                    EM_Id = em.Id,
                    MachineType = em.MachineType,
                    LoginAccount = em.LoginAccount,
                    LoginPassword = em.LoginPassword,
                    Bell = em.Bell,
                    Code = em.Code,
                    IntercomLoginToken = em.IntercomLoginToken,
                    IntercomUserId = em.IntercomUserId,
                    IsOnline = em.IsOnline,
                    KernelVersion = em.KernelVersion,
                    MediaDay = em.MediaDay,
                    MediaNight = em.MediaNight,
                    NightEndHour = em.NightEndHour,
                    NightStartHour = em.NightStartHour,
                    Num = em.Num,
                    RestartTime = em.RestartTime,
                    SharePwd = em.SharePwd,
                    SoftwareVersion = em.SoftwareVersion,
                    SwitchingTimeoutAlarmDelay = em.SwitchingTimeoutAlarmDelay,
                    SystemPwd = em.SystemPwd,
                    UseIntercom = em.UseIntercom,
                    UseIntercomSip = em.UseIntercomSip,
                    UseSwitchingTimeoutAlarm = em.UseSwitchingTimeoutAlarm,
                    UseTamperAlarm = em.UseTamperAlarm,
                    UseUnlockByBluetooth = em.UseUnlockByBluetooth,
                    UseUnlockByNoValidate = em.UseUnlockByNoValidate,
                    UseUnlockByPassword = em.UseUnlockByPassword,
                    Volume = em.Volume,
                    ScreenSaverDelay = em.ScreenSaverDelay,
                    UseScreenSaver = em.UseScreenSaver
                })
            .Where(where)
            .ToPageAsync(orderBy, pageIndex, pageSize);
        }

        private async Task<EntranceMachine> AddAsync(EntranceMachine model, string id = null)
        {
            // An empty LocalIp gets an address from the pool; a given one is registered as manual
            // so the pool will not hand it out again.
            if (model.LocalIp.IsNullOrEmpty())
            {
                model.LocalIp = ipManager.Allocate();
            }
            else
            {
                ipManager.AddManual(model.LocalIp);
            }

            // The caller's id is used when supplied, otherwise a new Guid16 string.
            model.Id = id.NullThen(Guid16.NewGuid16().ToString());
            await UseRemoteIntercomAsync(model, false);
            Db.EntranceMachine.Add(model);
            await Db.SaveChangesAsync();
            // The IP manager saves only after the database save has succeeded.
            ipManager.SaveChanges();

            var localMessage = new LocalMqttMessage { Data = model, Type = LocalMessageType.EM_AddOrUpdate };
            var targetIds = await GetTargetIdsAsync(model.RoomStructId);
            // Devices are notified only after both saves.
            await mqttService.PushAsync(localMessage, targetIds);
            return model;
        }

        public async Task UseRemoteIntercomAsync(EntranceMachine machine,bool saveChange)
        {
            if (machine.UseIntercom)
            {
                // Both the intercom flag and a non-empty RemoteIotAuthorization are needed before
                // an account is created with a new Guid16 name; its user id and login token are
                // stored on the machine.
                SysConfig sysConfig = await Db.SysConfig.AsNoTracking().FirstOrDefaultAsync();
                if (sysConfig.UseRemoteIntercom && !sysConfig.RemoteIotAuthorization.IsNullOrEmpty())
                {
                    var res = await iotApi.CreateAccountAsync(Guid16.NewGuid16().ToString());
                    machine.IntercomUserId = res.Data.UserId;
                    machine.IntercomLoginToken = res.Data.LoginToken;
                }
            }

            // Passing false lets callers fold these changes into their own SaveChangesAsync.
            if (saveChange)
            {
                await Db.SaveChangesAsync();
            }
        }

        public async Task<EntranceMachine> AddAsync(EntranceMachineInput input, string id = null)
        {
            // LoginAccount must be unique across entrance machines; a duplicate throws before any
            // IP is allocated.
            if (await Db.EntranceMachine.AnyAsync(item => item.LoginAccount == input.LoginAccount))
            {
                throw new AggregateException(Resx.account_repeat.Format(input.LoginAccount));
            }

            var model = input.AsMap().To<EntranceMachine>();
            await this.AddAsync(model, id);

            // Houses whose rooms belong to the structures from GetChildrenQuery; Distinct ensures
            // one link per house.
            var houseIds = await roomStructService.GetChildrenQuery(model.RoomStructId).Join(Db.HouseRoom,
                rs => rs.Id,
                hr => hr.RoomStructId,
                (rs, hr) => hr.HouseId)
                .Distinct()
                .ToArrayAsync();

            var houseEms = houseIds
                .Select(a => new HouseEntranceMachine
                {
                    EntranceMachineId = model.Id,
                    HouseId = a,
                    Id = Guid16.NewGuid16().ToString()
                })
                .ToArray();

            Db.HouseEntranceMachine.AddRange(houseEms);
            // The links are saved in a second save, after the machine has been stored and pushed.
            await Db.SaveChangesAsync();
            return model;
        }

        public async Task<bool> UpdateAsync(string id, EntranceMachineEdit input)
        {
            // The uniqueness check skips the machine being edited, so keeping its own account
            // passes.
            if (await Db.EntranceMachine.AnyAsync(item => item.LoginAccount == input.LoginAccount && item.Id != id))
            {
                throw new AggregateException(Resx.account_repeat.Format(input.LoginAccount));
            }

            var model = await Db.EntranceMachine.FindAsync(id);
            if (model == null)
            {
                return false;
            }
            // Computed before mapping, which overwrites the model's intercom flags.
            var needRestart = model.UseIntercom != input.UseIntercom
                || model.UseIntercomSip != input.UseIntercomSip;

            // Empty input returns the old address and allocates a new one; a changed address swaps
            // old for new in the pool; an unchanged one is left alone.
            if (input.LocalIp.IsNullOrEmpty())
            {
                ipManager.Return(model.LocalIp);
                input.LocalIp = ipManager.Allocate();
            }
            else if (model.LocalIp != input.LocalIp)
            {
                ipManager.Return(model.LocalIp);
                ipManager.AddManual(input.LocalIp);
            }

            input.AsMap().To(model);
            model.LastModifyTime = DateTime.Now;
            // An intercom account is created only if the machine has none yet.
            if (model.IntercomUserId.IsNullOrEmpty())
            {
                await UseRemoteIntercomAsync(model, false);
            }

            var result = await Db.SaveChangesAsync();
            ipManager.SaveChanges();

            var localMessage = new LocalMqttMessage { Data = model, Type = LocalMessageType.EM_AddOrUpdate };
            var targetIds = await GetTargetIdsAsync(model.RoomStructId);
            // The edited machine is added to the targets so it receives its own new settings.
            await mqttService.PushAsync(localMessage, targetIds.Append(model.Id).ToArray());

            // A change to either intercom flag also sends a reboot to this machine alone.
            if (needRestart)
            {
                var restartMessage = new LocalMqttMessage { Type = LocalMessageType.Reboot };
                await mqttService.PushAsync(restartMessage, model.Id);
            }

            // True when at least one row was written.
            return result > 0;
        }

        public async Task<int> DeleteAsync(string id)
        {
            var model = await Db.EntranceMachine.RemoveAsync(id);
            var result = await Db.SaveChangesAsync();
            // The address goes back to the pool only after the database delete is saved.
            ipManager.Return(model.LocalIp);
            ipManager.SaveChanges();

            // Only the id is sent, wrapped in DeleteKey, since the record no longer exists.
            var localMessage = new LocalMqttMessage<DeleteKey> { Data = new DeleteKey(id), Type = LocalMessageType.EM_Delete };
            var targetIds = await GetTargetIdsAsync(model.RoomStructId);
            await mqttService.PushAsync(localMessage, targetIds);
            return result;
        }

        private async Task<string[]> GetTargetIdsAsync(string roomStructId)
        {
            // Calling machines are taken both above and below the structure, indoor machines only
            // below; Concat keeps any duplicate ids.
            var callingParentsIds = await roomStructService.GetParentsMachineIdsAsync<CallingMachine>(roomStructId);
            var callingChildrenIds = await roomStructService.GetChildrenMachineIdsAsync<CallingMachine>(roomStructId);
            var callingIds = callingParentsIds.Concat(callingChildrenIds);
            var indoorIds = await roomStructService.GetChildrenMachineIdsAsync<IndoorMachine>(roomStructId);
            return callingIds.Concat(indoorIds).ToArray();
        }
    }
}
