/*
 * Stores links between houses and room structs and pushes each change over local MQTT.
 * GetManyAsync filters a join of links with their room structs. Adding saves the new links, sends
 * each one to the entrance machines that RoomStructService returns for those room structs, sends
 * the house to the indoor-machine and room-entrance ids under those structs, and sends the house's
 * cards to the room-entrance ids alone. Deleting one link follows the same route with delete
 * messages keyed by id.
 */
using Application.LocalMqtts;
using Application.RoomStructs;
using Domain;
using Domain.Models;
using Domain.Views;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;

namespace Application.Houses
{
    /// <summary>
    /// 房屋房间相关逻辑处理
    /// </summary>
    public class HouseRoomService : SqlDbContextService<HouseRoom>
    {
        /// <summary>
        /// Publisher used to address messages to machine ids.
        /// </summary>
        readonly LocalMqttService mqttService;
        /// <summary>
        /// Used to look up entrance machine ids for given room structs.
        /// </summary>
        readonly RoomStructService roomStructService;
        public HouseRoomService(Domain.SqlDbContext db,
            LocalMqttService mqttService, RoomStructService roomStructService) : base(db)
        {
            this.mqttService = mqttService;
            this.roomStructService = roomStructService;
        }

        /// <summary>
        /// 根据查询条件集合
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public async Task<HouseRoomView[]> GetManyAsync(Expression<Func<HouseRoomView, bool>> where)
        {
            // An inner join, so links whose room struct is gone are left out; the filter runs on
            // the projected view, so it can test StructName or FullName.
            return await Db.HouseRoom.Join(
                Db.RoomStruct,
                hr => hr.RoomStructId,
                rs => rs.Id,
                (hr, rs) => new HouseRoomView()
                {
                    CreateTime = hr.CreateTime,
                    FullName = rs.FullName,
                    HouseId = hr.HouseId,
                    HR_ID = hr.Id,
                    RoomStructId = hr.RoomStructId,
                    StructName = rs.Name
                }).Where(where).ToArrayAsync();
        }
        /// <summary>
        /// 添加房屋房间关系
        /// </summary>
        /// <param name="houseId"></param>
        /// <param name="roomStructIds"></param>
        /// <returns></returns>
        public async Task<int> AddAsync(string houseId, params string[] roomStructIds)
        {
            // One link per room struct id, each with a fresh Guid16 id; repeats are not checked.
            var models = roomStructIds.Select(item => new HouseRoom()
            {
                RoomStructId = item,
                HouseId = houseId,
                Id = Guid16.NewGuid16().ToString()
            }).ToArray();
            Db.HouseRoom.AddRange(models);
            // The links are saved before any push, and this count is what the method returns.
            var result = await Db.SaveChangesAsync();

            /*******推送*******/
            var emIds = await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(roomStructIds);

            // Every new link goes to the same set of entrance machine ids.
            foreach (var item in models)
            {
                var mqttMessage = new LocalMqttMessage() { Type = LocalMessageType.HouseRoom_AddOrUpdate, Data = item };
                await mqttService.PushAsync(mqttMessage, emIds);
            }

            ///根据roomStructId查找到属于我们要推送的客户端的房间结构关系下的室内机
            var where = PredicateExtensions.AndIn<IndoorMachine, string>(Predicate.True<IndoorMachine>(), item => item.RoomStructId, roomStructIds);
            var indoorIds = await Db.IndoorMachine.Where(where).Select(item => item.Id).ToArrayAsync();
            ///根据roomStructId查找到属于我们要推送的客户端的房间结构关系下的门口机
            var rmWhere = PredicateExtensions.AndIn<RoomEntranceMachine, string>(Predicate.True<RoomEntranceMachine>(), item => item.RoomStructId, roomStructIds);
            var rmIds = await Db.RoomEntranceMachine.Where(rmWhere).Select(item => item.Id).ToArrayAsync();
            // Indoor machine Ids and room-entrance row Ids are joined into one target list for the
            // house message.
            var targetIds = indoorIds.Concat(rmIds).ToArray();

            var house = await Db.House.FindAsync(houseId);
            var pushMessage = new LocalMqttMessage() { Type = LocalMessageType.House_AddOrUpdate, Data = house };
            await mqttService.PushAsync(pushMessage, targetIds);

            // AsNoTracking keeps these cards out of the context, since they are only read to be
            // sent.
            var cards = await Db.Card.AsNoTracking().Where(item => item.HouseId == houseId).ToArrayAsync();
            foreach (var item in cards)
            {


                var cardMessage = new LocalMqttMessage<Card>();
                cardMessage.Data = item;
                cardMessage.Type = LocalMessageType.Card_AddOrUpdate;
                // Cards go only to the room-entrance ids, not to the indoor machines.
                await mqttService.PushAsync(cardMessage, rmIds);
            }
            return result;
        }
        /// <summary>
        /// 删除房屋房间关系
        /// </summary>
        /// <param name="houseId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(string houseId, string roomId)
        {
            // The removed link's RoomStructId and Id drive every push below.
            var model = await Db.HouseRoom.RemoveAsync(item => item.HouseId == houseId && item.RoomStructId == roomId);
            var result = await Db.SaveChangesAsync();
            /*******推送*******/
            var emIds = await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(new string[] { model.RoomStructId });

            // The link's own Id is the delete key.
            var mqttMessage = new LocalMqttMessage() { Type = LocalMessageType.HouseRoom_Delete, Data = new DeleteKey(model.Id) };
            await mqttService.PushAsync(mqttMessage, emIds);


            ///根据roomStructId查找到属于我们要推送的客户端的房间结构关系下的室内机
            var indoorIds = await Db.IndoorMachine.Where(item => item.RoomStructId == model.RoomStructId).Select(item => item.Id).ToArrayAsync();
            ///根据roomStructId查找到属于我们要推送的客户端的房间结构关系下的门口机
            var rmIds = await Db.RoomEntranceMachine.Where(item => item.RoomStructId == model.RoomStructId).Select(item => item.Id).ToArrayAsync();
            // The house delete is sent to that room struct's machines whether or not the house
            // still has links to other rooms.
            var pushMessage = new LocalMqttMessage() { Type = LocalMessageType.House_Delete, Data = new DeleteKey(houseId) };
            await mqttService.PushAsync(pushMessage, indoorIds.Concat(rmIds).ToArray());

            // Only the card ids are loaded, because the delete messages need nothing else.
            var cardIds = await Db.Card.Where(item => item.HouseId == houseId).Select(item => item.Id).ToArrayAsync();
            foreach (var item in cardIds)
            {
                var cardMessage = new LocalMqttMessage<DeleteKey>();
                cardMessage.Data = new DeleteKey(item);
                cardMessage.Type = LocalMessageType.Card_Delete;
                await mqttService.PushAsync(cardMessage, rmIds);
            }
            return result;
        }

    }
}
