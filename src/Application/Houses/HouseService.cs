/*
 * Keeps house (resident household) records in the SQL database and tells nearby devices about
 * changes. Reads build a paged view joining each house to its rooms and room structures. Adds and
 * updates first reject duplicate identity numbers or telephones, then apply the remote intercom
 * settings from the system config. Updates and deletes save first and then push a local MQTT
 * message to the entrance, indoor and room entrance machines tied to the house's rooms, found by
 * GetTargetIdsAsync. Adds push no message.
 */
using CloudModel.Datas;
using Core;
using Domain;
using Domain.Enums;
using Domain.Models;
using Domain.Views;
using HttpMouse.Client;
using Microsoft.EntityFrameworkCore;
using QMapper;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
namespace Application.Houses
{
    /// <summary>
    /// 房屋服务
    /// </summary>
    public class HouseService : SqlDbContextService<House>
    {
        /// <summary>
        /// Supplies the building entrance machine ids linked to a house, used when choosing who
        /// receives change messages.
        /// </summary>
        private readonly HouseEntranceMachineService houseEntranceMachineService;
        /// <summary>
        /// Sends House_AddOrUpdate and House_Delete messages to the device ids from
        /// GetTargetIdsAsync.
        /// </summary>
        private readonly LocalMqtts.LocalMqttService mqttService;

        /// <summary>
        ///     初始化服务类
        /// </summary> 
        public HouseService(
              Domain.SqlDbContext db,
              HouseEntranceMachineService houseEntranceMachineService, 
                LocalMqtts.LocalMqttService mqttService)
             : base(db)
        {
            this.houseEntranceMachineService = houseEntranceMachineService;
            this.mqttService = mqttService;
        }


        public async Task<Page<HouseView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<HouseView, bool>> where)
        {
            // Pairs each house-room link with its room structure, so each row carries the house id
            // plus the structure's names and IsRoom flag.
            var qRoomName = Db.HouseRoom.Join(Db.RoomStruct, hr => hr.RoomStructId, rs => rs.Id, (hr, rs) => new
            {
                hr_id = hr.Id,
                hr.HouseId,
                rs.FullName,
                rs.Name,
                rs.IsRoom
            });
            // GroupJoin plus SelectMany over DefaultIfEmpty is a left join: a house with three
            // rooms gives three rows, and a house with none still gives one row with no room data.
            return await Db.House.GroupJoin(qRoomName,
                 h => h.Id, r => r.HouseId,
                 (h, g) => new { h, g }).SelectMany(hg => hg.g.DefaultIfEmpty(), (hg, rs) => new HouseView
                 {
                     HouseId =hg.h.Id,
                     Name = hg.h.Name,
                     AuditState = hg.h.AuditState,
                     BirthDay = hg.h.BirthDay,
                     CitizenshipNumber = hg.h.CitizenshipNumber,
                     CitizenshipImageBase64 = hg.h.CitizenshipImageBase64,
                     Interviewed = hg.h.Interviewed,
                     CloudAccount = hg.h.CloudAccount,
                     CloudEnable = hg.h.CloudEnable,
                     Telephone = hg.h.Telephone,
                     CreateTime = hg.h.CreateTime,
                     FullName = rs.FullName,
                     Gender = hg.h.Gender,
                     HouseAdress = hg.h.HouseAdress,
                     HouseType = hg.h.HouseType,
                     ElevatorScope = hg.h.ElevatorScope,
                     HR_ID = rs.hr_id,
                     IdentityType = hg.h.IdentityType,
                     IntercomLoginToken = hg.h.IntercomLoginToken,
                     IntercomUserId = hg.h.IntercomUserId,
                     IsRoom = rs.IsRoom,
                     LastModifyTime = hg.h.LastModifyTime,
                     Nation = hg.h.Nation,
                     StructName = rs.Name
                 }).Where(where).ToPageAsync(orderBy, pageIndex, pageSize);
        }

        private async Task<House> AddAsync(House model)
        {
            // Passing false defers saving, so the single SaveChangesAsync below stores both the
            // intercom fields and the new row.
            await UseRemoteIntercomAsync(model, false);
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            Db.House.Add(model);
            await Db.SaveChangesAsync();
            return model;
        }

        public async Task<House> AddAsync(HouseInput input, string? id = null)
        {
            if (!input.CitizenshipNumber.IsNullOrEmpty())
            {
                // An identity number counts as a duplicate only when HouseType and IdentityType
                // also match, so the same number under another house type is accepted.
                var exp = Predicate.True<House>()
                    .And(item => item.HouseType == input.HouseType)
                    .And(item => item.IdentityType == input.IdentityType)
                    .And(item => item.CitizenshipNumber == input.CitizenshipNumber);
                var identityExists = await Db.House.AnyAsync(exp);
                if (identityExists)
                {
                    throw new ArgumentException(Resx.identity_card_repeat);
                }
            }
            if (!input.Telephone.IsNullOrEmpty())
            {
                // Unlike the identity check, a telephone must be unique across all houses
                // regardless of type.
                var hasTelephone = await Db.House.AnyAsync(item => item.Telephone == input.Telephone);
                if (hasTelephone)
                {
                    throw new ArgumentException(Resx.duplicate_telephone);
                }
            }
            var model = input.AsMap().To<House>();
            // Overwrites any Id mapped from the input with the caller's optional id, which the
            // private AddAsync fills when it is null.
            model.Id = id;
            return await AddAsync(model);
        }

        public async Task<bool> UpdateAsync(DataOfHouse dataOfHouse)
        {
            // Looks the house up by telephone rather than id, taking the first match, and throws
            // if no house has that number.
            var house = await Db.House.Where(item => item.Telephone == dataOfHouse.Tel).FirstOrDefaultAsync();
            if (house == null)
            {
                throw new ArgumentException(Resx.house_not_exists.Format(dataOfHouse.Tel));
            }
            house.CloudEnable = true;
            house.CloudId = dataOfHouse.CloudId;
            house.CloudAccount = dataOfHouse.CloudAccount;
            // Other intercoms are kept as a JSON string on the house row.
            house.OtherIntercomsJson = JsonTextSerializer.Serialize(dataOfHouse.OtherIntercoms);

            var result = await Db.SaveChangesAsync();
            var targetIds = await GetTargetIdsAsync(house.Id);
            var msg = new LocalMqtts.LocalMqttMessage { Type = LocalMqtts.LocalMessageType.House_AddOrUpdate, Data = house };
            // The push happens even when the save changed no rows; only the return value reflects
            // that.
            await mqttService.PushAsync(msg, targetIds);

            return result > 0;
        }

        public async Task<bool> UpdateAsync(string id, HouseInput input)
        {
            if (!input.CitizenshipNumber.IsNullOrEmpty())
            {
                // Same rules as in AddAsync, but the house being edited is excluded by id, so
                // saving it with its own unchanged number or telephone does not count as a
                // duplicate.
                var exp = Predicate.True<House>()
                    .And(item => item.Id != id)
                     .And(item => item.HouseType == input.HouseType)
                    .And(item => item.IdentityType == input.IdentityType)
                    .And(item => item.CitizenshipNumber == input.CitizenshipNumber);
                var identityExists = await Db.House.AnyAsync(exp);
                if (identityExists)
                {
                    throw new ArgumentException(Resx.identity_card_repeat);
                }
            }
            if (!input.Telephone.IsNullOrEmpty())
            {
                var hasTelephone = await Db.House.AnyAsync(item => item.Id != id && item.Telephone == input.Telephone);
                if (hasTelephone)
                {
                    throw new ArgumentException(Resx.duplicate_telephone);
                }
            }
            var model = await Db.House.UpdateFromAsync(input, id);
            // Set after mapping the input, so the input cannot supply its own modification time.
            model.LastModifyTime = DateTime.Now;
            await UseRemoteIntercomAsync(model, false);
            var result = await Db.SaveChangesAsync();
            var targetIds = await GetTargetIdsAsync(id);
            var msg = new LocalMqtts.LocalMqttMessage { Type = LocalMqtts.LocalMessageType.House_AddOrUpdate, Data = model };
            await mqttService.PushAsync(msg, targetIds);
            return result > 0;
        }

        /// <summary>
        /// Overrides CloudEnable and IntercomUserId only when the house has a telephone, remote
        /// intercom is on in the config and an id format is set; otherwise the house is left as is.
        /// </summary>
        public async Task UseRemoteIntercomAsync(House house, bool saveChange)
        {
            if (!house.Telephone.IsNullOrEmpty())
            {
                var sysCfg = await Db.SysConfig.FirstOrDefaultAsync();
                if (sysCfg.UseRemoteIntercom && !sysCfg.RemoteIntercomUserIdFormat.IsNullOrEmpty())
                {
                    house.CloudEnable = true;
                    // The user id is built from the configured format and the house's telephone.
                    house.IntercomUserId = sysCfg.RemoteIntercomUserIdFormat.Format(house.Telephone);
                }
            }
            if (saveChange)
            {
                await Db.SaveChangesAsync();
            }
        }
        public async Task<int> DeleteAsync(string id)
        {
            await Db.House.RemoveAsync(id);
            // Target ids are read before SaveChangesAsync commits the removal, so the lookup sees
            // the house's room links as they stood before the delete.
            var targetIds = await GetTargetIdsAsync(id);
            var msg = new LocalMqtts.LocalMqttMessage { Data = new LocalMqtts.DeleteKey(id), Type = LocalMqtts.LocalMessageType.House_Delete };
            var result = await Db.SaveChangesAsync();
            await mqttService.PushAsync(msg, targetIds);
            return result;
        }
        /// <summary>
        /// The result may hold the same device more than once: a machine is listed once per room
        /// link of this house on its structure, and lists are not deduplicated.
        /// </summary>
        async Task<string[]> GetTargetIdsAsync(string houseId)
        {
            //楼栋门口机
            var emIds = await houseEntranceMachineService.GetEntranceIdsByHouseIdAsync(houseId);
            //室内机
            var imIds = await Db.IndoorMachine.Join(Db.HouseRoom.Where(item => item.HouseId == houseId),
                im => im.RoomStructId, hr => hr.RoomStructId,
                (im, hr) => im.Id).ToArrayAsync();
            //门口机
            var rmIds = await Db.RoomEntranceMachine.Join(Db.HouseRoom.Where(item => item.HouseId == houseId),
            rm => rm.RoomStructId, hr => hr.RoomStructId,
            (rm, hr) => rm.Id).ToArrayAsync();
            // Order is building entrance machines, then indoor machines, then room entrance
            // machines.
            return emIds.Concat(imIds).Concat(rmIds).ToArray();
        }
    }
}
