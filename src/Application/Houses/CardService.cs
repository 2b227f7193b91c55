/*
 * Manages access cards stored against houses and keeps door devices in step with them. Single-card
 * add, update and delete each save to the database first and then push a local MQTT message to the
 * machine ids found by GetTargetIdsAsync, so devices hear only of committed changes.
 * BatchInitAsync instead builds a new house, its room link, its cards and its entrance-machine
 * links in one save and pushes nothing. Both add paths check for an existing card number (Data)
 * before inserting.
 */
using Domain;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Domain.Views;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using Application.LocalMqtts;
using Application.RoomStructs;
using Domain.Enums;
using QMapper;

namespace Application.Houses
{
    /// <summary>
    /// 卡片相关服务
    /// </summary>
    public class CardService : SqlDbContextService<Domain.Models.Card>
    {
        /// <summary>
        /// Used only by BatchInitAsync to find the entrance machines above a room.
        /// </summary>
        private readonly RoomStructService roomStructService;
        /// <summary>
        /// Publishes the add, update and delete messages to devices.
        /// </summary>
        private readonly LocalMqttService mqttService;

        public CardService(SqlDbContext db, RoomStructService roomStructService, LocalMqttService mqttService)
            : base(db)
        {
            this.roomStructService = roomStructService;
            this.mqttService = mqttService;
        }

        /// <summary>
        /// 获取卡片的json分页
        /// </summary>
        /// <param name="orderBy">排序</param>
        /// <param name="pageIndex">页码，从0开始</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="where">过滤</param>
        /// <returns></returns>
        public async Task<Core.Page<CardView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<CardView, bool>> where)
        {
            // Inner join on HouseId, so a card whose house row is missing never appears; the where
            // filter and paging run against the projected CardView, so filters and orderBy must
            // use CardView property names.
            return await Db.Card
                .Join(Db.House,
                    c => c.HouseId,
                    h => h.Id,
                    (c, h) => new CardView
                    {
                        HouseId = c.HouseId,
                        AlgMode = c.AlgMode,
                        CardId = c.Id,
                        CreateTime = c.CreateTime,
                        Data = c.Data,
                        HouseAdress = h.HouseAdress,
                        HouseType = h.HouseType,
                        LastModifyTime = c.LastModifyTime,
                        Name = h.Name,
                    })
                .Where(where)
                .ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        /// 添加卡片
        /// </summary>
        /// <param name="model">卡片</param>
        /// <returns></returns>
        private async Task<Domain.Models.Card> AddAsync(Domain.Models.Card model)
        {
            // Rejects a card number that already exists on any house, not just this one; the
            // comparison is an exact match on Data.
            if (await Db.Card.AnyAsync(item => item.Data == model.Data))
            {
                throw new ArgumentException(Resx.duplicate_card_number);
            }

            // Keeps an Id the model already carries and otherwise falls back to a new Guid16
            // value.
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            Db.Card.Add(model);
            await Db.SaveChangesAsync();

            // Targets are computed after the save from the card's HouseId; the message carries the
            // whole card entity with type Card_AddOrUpdate.
            var targetLocalIds = await GetTargetIdsAsync(model.HouseId);
            var localMessage = new LocalMqttMessage { Data = model, Type = LocalMessageType.Card_AddOrUpdate };
            await mqttService.PushAsync(localMessage, targetLocalIds);

            return model;
        }

        /// <summary>
        /// 添加卡片
        /// </summary>
        /// <param name="houseId">房屋id</param>
        /// <param name="input">卡片数据</param>
        /// <returns></returns>
        public async Task<Domain.Models.Card> AddAsync(string houseId, CardInput input)
        {
            // The mapper copies matching properties from the input onto a fresh entity; HouseId
            // always comes from the houseId parameter, which the input does not carry.
            var model = new Domain.Models.Card();
            input.AsMap().To(model);
            model.HouseId = houseId;

            return await AddAsync(model);
        }

        /// <summary>
        /// 修改卡片
        /// </summary>
        /// <param name="cardId">卡片id</param>
        /// <param name="card">新的卡片</param>
        /// <returns></returns>
        public async Task<Domain.Models.Card> UpdateAsync(string cardId, CardEdit card)
        {
            // Applies the edit object's values to the card with this id; CardEdit carries only
            // ExpiredDate, so Data and HouseId keep their stored values.
            var model = await Db.Card.UpdateFromAsync(card, cardId);
            // Set here so both the saved row and the pushed entity carry the modification time.
            model.LastModifyTime = DateTime.Now;

            await Db.SaveChangesAsync();

            // Updates use the same Card_AddOrUpdate message type as adds, with the full card as
            // data.
            var targetLocalIds = await GetTargetIdsAsync(model.HouseId);
            var localMessage = new LocalMqttMessage { Data = model, Type = LocalMessageType.Card_AddOrUpdate };
            await mqttService.PushAsync(localMessage, targetLocalIds);

            return model;
        }


        /// <summary>
        /// 删除卡片
        /// </summary>
        /// <returns></returns>
        public async Task<int> DeleteAsync(string id)
        {
            // Marks the card for removal; the save below commits it, and its row count is what the
            // method returns.
            var model = await Db.Card.RemoveAsync(id);
            var count = await Db.SaveChangesAsync();
            // If RemoveAsync gives back null there is no HouseId to resolve targets from, so no
            // message is sent.
            if (model == null)
            {
                return count;
            }

            var targetLocalIds = await GetTargetIdsAsync(model.HouseId);
            // The delete message carries only the card id wrapped in DeleteKey, not the card
            // itself.
            var localMessage = new LocalMqttMessage { Data = new DeleteKey(id), Type = LocalMessageType.Card_Delete };
            await mqttService.PushAsync(localMessage, targetLocalIds);

            return count;
        }

        /// <summary>
        /// 传入房间id和门牌号对列表，初始化房间和卡片数据
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="cardNos">卡列表</param>
        /// <returns></returns>
        public async Task<bool> BatchInitAsync(string roomId, string[] cardNos)
        {
            // An empty array returns false without touching the database; any non-empty array that
            // passes the duplicate check returns true.
            if (cardNos.Length == 0)
            {
                return false;
            }

            // Drops null and empty entries and trims the rest, e.g. ["A1", " B2 ", ""] becomes
            // ["A1", "B2"]; these trimmed values are both checked and stored.
            var numbers = cardNos.Where(item => item.IsNullOrEmpty() == false).Select(item => item.Trim()).ToArray();
            // Builds one OR of equality tests over Data so a single query finds whether any number
            // already exists; one hit rejects the whole batch before anything is added.
            var condition = Predicate.CreateOrEqual<Domain.Models.Card, string>(item => item.Data, numbers);
            if (await Db.Card.AnyAsync(condition))
            {
                throw new ArgumentException(Resx.duplicate_card_number);
            }
            // The room's full name becomes the house name; it is null when no room structure has
            // this id.
            var roomStructName = await Db.RoomStruct.Where(item => item.Id == roomId).Select(item => item.FullName).FirstOrDefaultAsync();

            // The house is created already approved, with fixed personal fields (current time as
            // birthday, 保密 gender, ID-card identity type), since only the room and card numbers
            // are supplied.
            var house = new House
            {
                Id = Guid16.NewGuid16().ToString(),
                AuditState = AuditState.Pass,
                BirthDay = DateTime.Now,
                CreateTime = DateTime.Now,
                HouseType = HouseType.House,
                Gender = Gender.保密,
                IdentityType = IdentityType.IdCard,
                Name = roomStructName
            };

            var houseRoom = new HouseRoom
            {
                Id = Guid16.NewGuid16().ToString(),
                CreateTime = DateTime.Now,
                HouseId = house.Id,
                RoomStructId = roomId,
            };

            // One card per number, all bound to the new house and all using the 绝对时间算法 algorithm
            // mode.
            var cards = numbers
                .Select(item => new Domain.Models.Card
                {
                    Id = Guid16.NewGuid16().ToString(),
                    HouseId = house.Id,
                    AlgMode = AlgMode.绝对时间算法,
                    Data = item
                }).ToArray();

            // Links the house to every entrance machine returned for the room's parent structures;
            // the Select is lazy and runs when AddRange enumerates it.
            var houeseEntranceMachines = (await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(new[] { roomId }))
                .Select(emid =>
                {
                    return new HouseEntranceMachine
                    {
                        CreateTime = DateTime.Now,
                        EntranceMachineId = emid,
                        HouseId = house.Id,
                        Id = Guid16.NewGuid16().ToString()
                    };
                });

            // All four sets are added to the context before one SaveChangesAsync, so they are
            // committed together.
            Db.House.Add(house);
            Db.HouseRoom.Add(houseRoom);
            Db.Card.AddRange(cards);
            Db.HouseEntranceMachine.AddRange(houeseEntranceMachines);
            await Db.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// 获取该房屋存在的入户机id
        /// </summary>
        /// <param name="houseId"></param>
        /// <returns></returns>
        private async Task<string[]> GetTargetIdsAsync(string houseId)
        {
            // Entrance machines linked directly to the house.
            var emIds = await Db.HouseEntranceMachine
                .Where(item => item.HouseId == houseId)
                .Select(item => item.EntranceMachineId)
                .ToArrayAsync();

            // Room entrance machines of every room the house is bound to, matched through the
            // shared RoomStructId.
            var rmIds = await Db.HouseRoom
                .Where(item => item.HouseId == houseId)
                .Join(Db.RoomEntranceMachine,
                    hr => hr.RoomStructId,
                    rm => rm.RoomStructId,
                    (hr, rm) => rm.Id)
                .ToArrayAsync();

            // The two lists are concatenated without removing repeats.
            return emIds.Concat(rmIds).ToArray();
        }
    }
}
