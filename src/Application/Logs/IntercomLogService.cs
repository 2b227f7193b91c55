/*
 * Persists call records sent by a device, stamping each with a new Id, the local creation time and
 * the caller's identity, and lets an image URI be attached later through UpdateImageAsync, which
 * returns null without saving when the Id is unknown.
 */
using Domain;
using Domain.Logs;
using QMapper;
using System.Threading.Tasks;
using Principal;
using System;

namespace Application.Logs
{
    /// <summary>
    /// 呼叫日志服务
    /// </summary>
    public class IntercomLogService : SqlDbContextService<IntercomLog>
    {
        private readonly IUserAccessor userAccessor;
        public IntercomLogService(SqlDbContext db, IUserAccessor userAccessor) : base(db)
        {
            this.userAccessor = userAccessor;
        }

        public async Task<IntercomLog> AddAsync(IntercomLogInput log)
        {
            // Unlike the alarm and unlock services, adding a call record pushes no MQTT message.
            var model = Map.AsMap(log).To<IntercomLog>();
            model.Id = Guid16.NewGuid16().ToString();
            model.CreateTime = System.DateTime.Now;
            model.MachineId = this.userAccessor.User.Id;
            model.MachineName = this.userAccessor.User.Name;
            this.Db.IntercomLog.Add(model);
            await this.Db.SaveChangesAsync();
            return model;
        }

        public async Task<IntercomLog> UpdateImageAsync(string id, Uri imageSrc)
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
