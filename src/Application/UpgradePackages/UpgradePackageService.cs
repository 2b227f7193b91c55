/*
 * Manages upgrade package records and notifies devices over local MQTT. AddAsync accepts a package
 * only when its version code is above the highest stored for the same package name.
 * GetLastestAsync picks the newest package already in effect. UpgradeTestAsync sends one package
 * directly to one device, and MachinePushAsync asks every device of one machine type to check for
 * upgrades.
 */
using Application.LocalMqtts;
using Domain;
using Domain.Enums;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using QMapper;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application.UpgradePackages
{
    /// <summary>
    /// 升级包业务
    /// </summary>
    public class UpgradePackageService : SqlDbContextService<UpgradePackage>
    {
        private readonly LocalMqttService mqttService;

        public UpgradePackageService(SqlDbContext db, LocalMqttService mqttService) : base(db)
        {
            this.mqttService = mqttService;
        }

        /// <summary>
        /// 添加升级包记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<UpgradePackage> AddAsync(UpgradePackageInput input)
        {
            // Takes the highest stored VersionCode for this package name, or the type's default
            // value when the name has no packages yet.
            var versionCode = await Db.UpgradePackage
                .Where(item => item.PackageName == input.PackageName)
                .OrderByDescending(item => item.VersionCode)
                .Select(item => item.VersionCode)
                .FirstOrDefaultAsync();

            // A new version code must be strictly greater than the highest stored one. For
            // example, with a stored maximum of 5, version 5 is rejected and version 6 is
            // accepted.
            if (versionCode >= input.VersionCode)
            {
                throw new ArgumentException(Resx.versioncde_too_small);
            }

            // The Id and both timestamps are set after mapping, so they override anything the
            // mapper copied.
            var model = Map.AsMap(input).To<UpgradePackage>();
            model.Id = Guid16.NewGuid16().ToString();
            model.LastModifyTime = DateTime.Now;
            model.CreateTime = DateTime.Now;

            Db.UpgradePackage.Add(model);
            await Db.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// 获取最后版本
        /// </summary>
        /// <param name="packageName">包名</param>
        /// <returns></returns>
        public Task<UpgradePackage?> GetLastestAsync(string packageName)
        {
            // 条件
            Expression<Func<UpgradePackage, bool>> where = item => item.PackageName == packageName;
            where = where.And(item => item.EffectTime == null || item.EffectTime < DateTime.Now);

            // A package qualifies when its EffectTime is null or already past. Among those, the
            // most recently created wins, and VersionCode only decides between equal CreateTime
            // values. The entity comes back detached.
            return Db.UpgradePackage
                .Where(where)
                .OrderByDescending(item => item.CreateTime)
                .ThenByDescending(item => item.VersionCode)
                .AsNoTracking()
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// 按Id删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<UpgradePackage?> DeleteAsync(string id)
        {
            var model = await Db.UpgradePackage.RemoveAsync(id);
            await Db.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// 向某个设备推送升级包
        /// </summary>
        /// <param name="id">升级包Id</param>
        /// <param name="targetId">目标机器Id</param>
        /// <returns></returns>
        public async Task<bool> UpgradeTestAsync(string id, string targetId)
        {
            // AsNoTracking keeps the entity detached, so clearing EffectTime below changes only
            // the pushed payload, not the stored row.
            var model = await Db.UpgradePackage
                .AsNoTracking()
                .Where(item => item.Id == id)
                .FirstOrDefaultAsync();

            if (model == null)
            {
                // An unknown package Id returns false without sending anything.
                return false;
            }

            // The payload's EffectTime is set to null before the package is sent as the message
            // data.
            model.EffectTime = null;

            var msg = new LocalMqttMessage
            {
                Type = LocalMessageType.Upgrade_Test,
                Data = model
            };
            await mqttService.PushAsync(msg, targetId);
            return true;
        }

        /// <summary>
        /// 推送消息到某机型，以更新升级包
        /// </summary>
        /// <param name="machineType"></param>
        /// <returns></returns>
        public async Task<int> MachinePushAsync(MachineType machineType)
        {
            // A machine type with no branch below leaves ids empty. The CheckUpgrade message is
            // then pushed to an empty list, and 0 is returned.
            string[] ids = Array.Empty<string>();

            if (machineType == MachineType.CM)
            {
                ids = await Db.CallingMachine.Select(item => item.Id).ToArrayAsync();
            }
            else if (machineType == MachineType.EM)
            {
                ids = await Db.EntranceMachine.Select(item => item.Id).ToArrayAsync();
            }
            else if (machineType == MachineType.IM)
            {
                ids = await Db.IndoorMachine.Select(item => item.Id).ToArrayAsync();
            }
            else if (machineType == MachineType.RM)
            {
                ids = await Db.RoomEntranceMachine.Select(item => item.Id).ToArrayAsync();
            }
            else if (machineType == MachineType.MA)
            {
                ids = await Db.MultiChannelAlarm.Select(item => item.Id).ToArrayAsync();
            }

            var msg = new LocalMqttMessage
            {
                Type = LocalMessageType.CheckUpgrade
            };
            await mqttService.PushAsync(msg, ids);
            // Returns how many device Ids were addressed, not how many devices received the
            // message.
            return ids.Length;
        }
    }
}
