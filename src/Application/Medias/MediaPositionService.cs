/*
 * Manages play position geometry and keeps entrance machines in step: updates and deletes are
 * pushed over local MQTT to machines whose type is linked to the position through
 * MediaPositionEqType. GetByEqtype lists a machine type's positions.
 */
using QMapper;
using Domain;
using Domain.Models;
using Application.LocalMqtts;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace Application.Medias
{
    /// <summary>
    /// 播放位置服务
    /// </summary>
    public class MediaPositionService : SqlDbContextService<MediaPosition>
    {
        private readonly LocalMqttService mqttService;
        public MediaPositionService(SqlDbContext db, LocalMqttService mqttService) : base(db)
        {
            this.mqttService = mqttService;
        }

        public async Task<MediaPosition> AddAsync(MediaPositionInput input)
        {
            var model = Map.AsMap(input).To<MediaPosition>();
            model.Id = ObjectId.NewStringId();
            // No push on add, because a new position has no link rows yet and GetEqIdsById would
            // find no recipients.
            Db.MediaPosition.Add(model);
            await Db.SaveChangesAsync();
            return model;
        }

        public async Task<bool> UpdateAsync(string Id, MediaPositionInput input)
        {
            var model = await Db.MediaPosition.UpdateFromAsync(input, Id);
            // Set before saving so the timestamp is committed together with the copied input; the
            // push runs whatever the returned count.
            model.LastModifyTime = System.DateTime.Now;
            var result = await Db.SaveChangesAsync();
            var machineIds = await GetEqIdsById(Id);
            var msg = new LocalMqttMessage(model, LocalMessageType.MP_AddOrUpdate);
            await this.mqttService.PushAsync(msg, machineIds);
            return result > 0;
        }

        public async Task<bool> DeleteAsync(string Id)
        {
            await Db.MediaPosition.RemoveAsync(item => item.Id == Id);
            // Recipients are read before SaveChangesAsync, so they reflect the links as stored
            // before this deletion is committed.
            var machineIds = await GetEqIdsById(Id);
            var msg = new LocalMqttMessage(new DeleteKey(Id), LocalMessageType.MP_Delete);
            var result = await Db.SaveChangesAsync();
            await this.mqttService.PushAsync(msg, machineIds);
            return result > 0;
        }

        public async Task<string[]> GetEqIdsById(string Id)
        {
            // Yields one id per matching link and machine pair, without removing repeats.
            return await Db.MediaPositionEqType.Where(mpe => mpe.PositionId == Id).Join(Db.EntranceMachine, mpe => mpe.EqType, eq => eq.Type, (mpe, eq) => eq.Id).ToArrayAsync();
        }

        public async Task<MediaPosition[]> GetByEqtype(string eqtype)
        {
            // Distinct drops repeats when several links join the same position.
            return await Db.MediaPositionEqType.Where (item => item.EqType == eqtype).Join(Db.MediaPosition, mpe => mpe.PositionId, mp => mp.Id, (mpe, mp) => mp).Distinct().ToArrayAsync();
        }
    }
}
