/*
 * Links announcements to room structures so indoor machines can show them. GetPageViewAsync pages
 * the links together with announcement titles and room structure names, BatchAddAsync inserts only
 * the links that do not exist yet, and DeleteAsync removes links by id. Each write method commits
 * through one SaveChangesAsync on the shared Db context.
 */
using Core;
using Domain;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application.Announcements
{
    /// <summary>
    /// 公告发布到室内机（按房间结构）的服务
    /// </summary>
    public class AnnouncementIndoorPublishService : SqlDbContextService<AnnouncementIndoorPublish>
    {
        public AnnouncementIndoorPublishService(SqlDbContext db) : base(db)
        {
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="orderBy"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public async Task<Page<AnnouncementIndoorPublishView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<AnnouncementIndoorPublishView, bool>>? where)
        {
            // These are inner joins, so a link whose announcement or room structure row is missing
            // does not appear in the page.
            var query = from ap in Db.AnnouncementIndoorPublish
                        join a in Db.Announcement on ap.AnnouncementId equals a.Id
                        join rs in Db.RoomStruct on ap.RoomStructId equals rs.Id
                        select new AnnouncementIndoorPublishView
                        {
                            // AP_Id carries the link's own id, which is the key DeleteAsync
                            // expects.
                            AP_Id = ap.Id,
                            AnnouncementId = ap.AnnouncementId,
                            RoomStructId = ap.RoomStructId,
                            CreateTime = ap.CreateTime,
                            Title = a.Title,
                            Name = rs.Name,
                            FullName = rs.FullName
                        };

            // The filter runs against the projected view, so it can test Title, Name and FullName
            // as well as the link columns; null means no filter.
            return await (where == null ? query : query.Where(where)).ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        /// 发布到房间结构，已发布的跳过
        /// </summary>
        /// <param name="announcementId"></param>
        /// <param name="roomStructIds"></param>
        /// <returns></returns>
        public async Task<int> BatchAddAsync(string announcementId, params string[] roomStructIds)
        {
            // Only the room structure ids already linked to this announcement are loaded, so they
            // can be excluded below.
            var existsIds = await Db.AnnouncementIndoorPublish
                .Where(item => item.AnnouncementId == announcementId)
                .Select(item => item.RoomStructId)
                .ToArrayAsync();

            // Example: input ["r1","r2","r2","r3"] with "r2" already linked yields new rows for r1
            // and r3 only. The Select is deferred, so the Guid16 ids are generated when AddRange
            // enumerates it.
            var models = roomStructIds.Distinct().Except(existsIds).Select(item => new AnnouncementIndoorPublish
            {
                Id = Guid16.NewGuid16().ToString(),
                AnnouncementId = announcementId,
                RoomStructId = item,
                CreateTime = DateTime.Now
            });
            Db.AnnouncementIndoorPublish.AddRange(models);
            // Returns the count reported by SaveChangesAsync; with nothing new and nothing else
            // tracked that count is 0.
            return await Db.SaveChangesAsync();
        }

        /// <summary>
        /// 删除发布记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(params string[] id)
        {
            // Removes the rows whose ids are given and then commits; the return value is the
            // SaveChangesAsync count.
            await Db.AnnouncementIndoorPublish.RemoveRangeAsync(id);
            return await Db.SaveChangesAsync();
        }
    }
}
