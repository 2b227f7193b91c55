/*
 * Links announcements to entrance machines. GetPageViewAsync pages the links with the announcement
 * text and the machine's details and location, BatchAddAsync adds only the missing links for one
 * announcement, and DeleteAsync removes links by id. Each write is committed with one
 * SaveChangesAsync on the shared Db context.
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
    /// 公告发布到门口机的服务
    /// </summary>
    public class AnnouncementPublishService : SqlDbContextService<AnnouncementPublish>
    {
        public AnnouncementPublishService(SqlDbContext db) : base(db)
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
        public async Task<Page<AnnouncementPublishView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<AnnouncementPublishView, bool>>? where)
        {
            // There are four inner joins, and the room structure is reached through the entrance
            // machine, so StructName and FullName describe where the machine is. A link is dropped
            // from the page if its announcement, its machine or that machine's room structure is
            // missing.
            var query = from ap in Db.AnnouncementPublish
                        join a in Db.Announcement on ap.AnnouncementId equals a.Id
                        join em in Db.EntranceMachine on ap.EntranceMachineId equals em.Id
                        join rs in Db.RoomStruct on em.RoomStructId equals rs.Id
                        select new AnnouncementPublishView
                        {
                            AP_Id = ap.Id,
                            AnnouncementId = ap.AnnouncementId,
                            EntranceMachineId = ap.EntranceMachineId,
                            CreateTime = ap.CreateTime,
                            Title = a.Title,
                            TextContent = a.TextContent,
                            EmName = em.Name,
                            Num = em.Num,
                            LoginAccount = em.LoginAccount,
                            StructName = rs.Name,
                            FullName = rs.FullName
                        };

            // where applies to the projected view, so callers can filter on Title, EmName, Num,
            // LoginAccount and the structure names; null skips filtering.
            return await (where == null ? query : query.Where(where)).ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        /// 发布到门口机，已发布的跳过
        /// </summary>
        /// <param name="announcementId"></param>
        /// <param name="entranceMachineIds"></param>
        /// <returns></returns>
        public async Task<int> BatchAddAsync(string announcementId, params string[] entranceMachineIds)
        {
            // These are the machine ids already linked to this announcement; they are excluded
            // below, so publishing to them again adds nothing.
            var existsIds = await Db.AnnouncementPublish
                .Where(item => item.AnnouncementId == announcementId)
                .Select(item => item.EntranceMachineId)
                .ToArrayAsync();

            // Distinct drops repeats in the input and Except drops existing links. For example,
            // ["m1","m1","m2"] with "m2" already published adds one row for m1. The query is
            // deferred until AddRange enumerates it, and each row gets a new Guid16 id and a local
            // CreateTime.
            var models = entranceMachineIds.Distinct().Except(existsIds).Select(item => new AnnouncementPublish
            {
                Id = Guid16.NewGuid16().ToString(),
                AnnouncementId = announcementId,
                EntranceMachineId = item,
                CreateTime = DateTime.Now
            });
            Db.AnnouncementPublish.AddRange(models);
            // Returns the count from SaveChangesAsync; an empty input or a list of only existing
            // ids still saves and can return 0.
            return await Db.SaveChangesAsync();
        }

        /// <summary>
        /// 删除发布记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(params string[] id)
        {
            // The ids are link ids, as exposed in the view's AP_Id.
            await Db.AnnouncementPublish.RemoveRangeAsync(id);
            return await Db.SaveChangesAsync();
        }
    }
}
