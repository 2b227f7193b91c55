/*
 * Links media play positions to entrance-machine types and tells machines of the affected type
 * about each change over local MQTT. Adding a link sends the whole position as MP_AddOrUpdate;
 * deleting one sends only the position id as MP_Delete. Both return the SaveChangesAsync row
 * count.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Application.LocalMqtts;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;

namespace Application.Medias
{
    /// <summary>
    /// 广告机类型与播放位置关系服务
    /// </summary>
    public class MediaPositionEqTypeService : SqlDbContextService<MediaPositionEqType>
    {
        private readonly LocalMqttService mqttService;
        public MediaPositionEqTypeService(SqlDbContext db, LocalMqttService mqttService) : base(db)
        {
            this.mqttService = mqttService;
        }

        public async Task<int> AddAsync(string eqType, string positionId)
        {
            var model = new MediaPositionEqType
            {
                Id = ObjectId.NewStringId(),
                PositionId = positionId,
                EqType = eqType
            };

            Db.MediaPositionEqType.Add(model);
            var result = await Db.SaveChangesAsync();
            // The position is loaded after the save and sent in full; recipients are the entrance
            // machines whose Type equals eqType.
            var position = await Db.MediaPosition.FindAsync(positionId);
            var machineIds = await Db.EntranceMachine.Where(item => item.Type == eqType).Select(item => item.Id).ToArrayAsync();
            var msg = new LocalMqttMessage(position, LocalMessageType.MP_AddOrUpdate);
            await this.mqttService.PushAsync(msg, machineIds);
            return result;
        }

        public async Task<int> DeleteAsync(string Id)
        {
            var model = await Db.MediaPositionEqType.RemoveAsync(item => item.Id == Id);
            var result = await Db.SaveChangesAsync();
            // The removed link's EqType picks the recipients and its PositionId becomes the delete
            // key.
            var machineIds = await Db.EntranceMachine.Where(item => item.Type == model.EqType).Select(item => item.Id).ToArrayAsync();
            var msg = new LocalMqttMessage(new DeleteKey(model.PositionId), LocalMessageType.MP_Delete);
            await this.mqttService.PushAsync(msg, machineIds);
            return result;
        }

        public async Task<string[]> GetAllEqTypes()
        {
            // Grouping by Type returns each non-null machine type once, so machines of types A, A
            // and B yield A and B.
            return await Db.EntranceMachine.Where(item => item.Type != null).GroupBy(item => item.Type).Select(item => item.Key).ToArrayAsync();
        }
    }
}
