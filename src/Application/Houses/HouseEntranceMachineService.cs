/*
 * Stores links between houses and entrance machines and tells the affected entrance machines about
 * each change over local MQTT. A joined view of link, house, machine and room struct backs the
 * paged and filtered reads. Adding links stages the new rows, loads the house with its cards,
 * faces and house rooms, pushes an add-or-update message for each of them to the newly linked
 * machines, and only then saves. Deleting removes one link, saves, and then pushes delete messages
 * for the house and everything under it to that one machine.
 */
using Application.LocalMqtts;
using Core;
using Domain;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application.Houses
{
    /// <summary>
    /// 房屋门口机相关逻辑处理
    /// </summary>
    public class HouseEntranceMachineService : SqlDbContextService<HouseEntranceMachine>
    {
        /// <summary>
        /// Publisher used to send messages to machines, addressed by machine id.
        /// </summary>
        readonly LocalMqttService mqttService;
        public HouseEntranceMachineService(Domain.SqlDbContext db, LocalMqttService mqttService) : base(db)
        {
            this.mqttService = mqttService;
        }

        /// <summary>
        /// 房屋门口机视图
        /// </summary>
        private IQueryable<HouseEntranceMachineView> HouseEntranceMachineView =>
            from hem in Db.HouseEntranceMachine
            join h in Db.House on hem.HouseId equals h.Id
            join em in Db.EntranceMachine on hem.EntranceMachineId equals em.Id
            join rs in Db.RoomStruct on em.RoomStructId equals rs.Id
            select new HouseEntranceMachineView
            {
                // These are inner joins, so a link appears only when its house, its machine and
                // that machine's room struct all exist; HEM_ID carries the link row's own Id.
                HEM_ID = hem.Id,
                HouseId = hem.HouseId,
                EntranceMachineId = hem.EntranceMachineId,
                CreateTime = hem.CreateTime,
                HouseName = h.Name,
                HouseType = h.HouseType,
                HouseAdress = h.HouseAdress,
                EmName = em.Name,
                Num = em.Num,
                LoginAccount = em.LoginAccount,
                StructName = rs.Name,
                FullName = rs.FullName
            };

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="orderBy"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <returns>视图模型</returns>
        public async Task<Page<HouseEntranceMachineView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<HouseEntranceMachineView, bool>> where)
        {
            var viewHE = from view in this.HouseEntranceMachineView select view;

            // With no sort given, the newest links come first: the sort string becomes "CreateTime
            // desc".
            if (string.IsNullOrEmpty(orderBy) == true)
            {
                orderBy = nameof(HouseEntranceMachine.CreateTime) + " desc";
            }

            // The caller's filter is applied to the view before it is sorted and paged.
            return await viewHE.Where(where).ToPageAsync(orderBy, pageIndex, pageSize);
        }
        /// <summary>
        /// 根据查询条件集合
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public async Task<HouseEntranceMachineView[]> GetManyAsync(Expression<Func<HouseEntranceMachineView, bool>> where)
        {
            // Returns every matching view row, without paging.
            return await this.HouseEntranceMachineView.Where(where).ToArrayAsync();
        }

        /// <summary>
        /// Creates one link row per machine id with a fresh Guid16 id; a repeated machine id gives
        /// two rows, because no existing link is checked.
        /// </summary>
        public async Task<int> AddAsync(string houseId, params string[] entranceMachineIds)
        {
            var models = entranceMachineIds.Select(item => new HouseEntranceMachine()
            {
                EntranceMachineId = item,
                HouseId = houseId,
                Id = Guid16.NewGuid16().ToString(),
            }).ToArray();
            // AddRange only stages the rows; they are written by the SaveChangesAsync at the end,
            // after all pushes, and its count is the result (for example 2 for two machine ids
            // when nothing else is pending).
            Db.HouseEntranceMachine.AddRange(models);

            var house = await Db.House.FindAsync(houseId);
            var cards = await Db.Card.Where(item => item.HouseId == houseId).ToArrayAsync();
            var faces = await Db.Face.Where(item => item.HouseId == houseId).ToArrayAsync();
            var hrs = await Db.HouseRoom.Where(item => item.HouseId == houseId).ToArrayAsync();
            // The house message heads the list, so it is pushed before its cards, faces and rooms.
            var messages = new List<LocalMqttMessage>() {
                new LocalMqttMessage(){Type=LocalMessageType.House_AddOrUpdate,Data=house}
            };
            messages.AddRange(cards.Select(i => new LocalMqttMessage() { Type = LocalMessageType.Card_AddOrUpdate, Data = i }));
            messages.AddRange(faces.Select(i => new LocalMqttMessage() { Type = LocalMessageType.Face_AddOrUpdate, Data = i }));
            messages.AddRange(hrs.Select(i => new LocalMqttMessage() { Type = LocalMessageType.HouseRoom_AddOrUpdate, Data = i }));

            // Each message is awaited one at a time and addressed to every machine id passed in.
            foreach (var item in messages)
            {
                await mqttService.PushAsync(item, entranceMachineIds);
            }



            return await Db.SaveChangesAsync();
        }
        /// <summary>
        /// 根据houseId和machineId删除房屋和门口机关系
        /// </summary>
        /// <param name="houseId"></param>
        /// <param name="machineId"></param>
        /// <returns>影响行数</returns>
        public async Task<int> DeleteAsync(string houseId, string machineId)
        {
            // Matches on both the house and the machine id; the returned link supplies the ids
            // used for the pushes below.
            var model = await Db.HouseEntranceMachine.RemoveAsync(item => item.HouseId == houseId && item.EntranceMachineId == machineId);
            // Here the delete is saved before anything is pushed.
            var result = await Db.SaveChangesAsync();


            /********推送********/

            ///当房屋与门口机的关系解除时，推送这个房屋的信息到这个门口机，让这个门口机删除这个房屋下所有相关项的数据
            var house = await Db.House.FindAsync(model.HouseId);
            // Data is loaded by the house id taken from the removed link.
            var cards = await Db.Card.Where(item => item.HouseId == model.HouseId).ToArrayAsync();
            var faces = await Db.Face.Where(item => item.HouseId == model.HouseId).ToArrayAsync();
            var hrs = await Db.HouseRoom.Where(item => item.HouseId == model.HouseId).ToArrayAsync();
            var messages = new List<LocalMqttMessage>() {
                new LocalMqttMessage(){Type=LocalMessageType.House_Delete,Data=new DeleteKey(model.HouseId)}
            };
            messages.AddRange(cards.Select(i => new LocalMqttMessage() { Type = LocalMessageType.Card_Delete, Data = new DeleteKey(i.Id) }));
            messages.AddRange(faces.Select(i => new LocalMqttMessage() { Type = LocalMessageType.Face_Delete, Data = new DeleteKey(i.Id) }));
            messages.AddRange(hrs.Select(i => new LocalMqttMessage() { Type = LocalMessageType.HouseRoom_Delete, Data = new DeleteKey(i.Id) }));

            foreach (var item in messages)
            {
                // Only the unlinked machine is told to delete; other machines linked to the same
                // house receive nothing.
                await mqttService.PushAsync(item, new string[] { model.EntranceMachineId });
            }




            return result;
        }

        /// <summary>
        /// 根据房屋Id获取门口机Ids
        /// </summary>
        /// <param name="houseId"></param>
        /// <returns></returns>
        public async Task<string[]> GetEntranceIdsByHouseIdAsync(string houseId)
        {
            // Only machines whose Num is set count; links to machines with a null Num are dropped
            // inside the join, and the machine Ids are returned.
            return await Db.HouseEntranceMachine.Where(item => item.HouseId == houseId)
                   .Join(

                   Db.EntranceMachine.Where(item => item.Num != null),
                   he => he.EntranceMachineId,
                   e => e.Id,
                   (he, e) => e.Id)
                   .ToArrayAsync();
        }
    }
}
