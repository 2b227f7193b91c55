/*
 * Creates, edits and deletes announcements. Deleting also removes the announcement's
 * entrance-machine and indoor publish links, so none are left pointing at it.
 */
using Domain;
using Domain.Models;
using QMapper;
using System;
using System.Threading.Tasks;

namespace Application.Announcements
{
    /// <summary>
    /// 公告服务
    /// </summary>
    public class AnnouncementService : SqlDbContextService<Announcement>
    {
        public AnnouncementService(SqlDbContext db) : base(db)
        {
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="input"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<Announcement> AddAsync(AnnouncementInput input, string? id)
        {
            var model = input.AsMap().To<Announcement>();
            // A caller-supplied id is passed through NullThen, with a freshly generated Guid16
            // string as the alternative.
            model.Id = id.NullThen(Guid16.NewGuid16().ToString());
            this.Db.Announcement.Add(model);
            // The model is saved immediately, so the one returned is already stored.
            await this.Db.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync(string id, AnnouncementInput input)
        {
            var model = await this.Db.Announcement.UpdateFromAsync(input, id);
            // No announcement has this id, so nothing is saved.
            if (model == null)
            {
                return false;
            }
            // This is set after the input has been copied onto the tracked entity, so it is part
            // of the same save.
            model.LastModifyTime = DateTime.Now;
            return await this.Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 删除公告及其发布记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(string id)
        {
            await this.Db.Announcement.RemoveAsync(id);
            // The announcement and both kinds of publish link are queued and then committed by one
            // SaveChangesAsync, so the returned count covers all three.
            await this.Db.AnnouncementPublish.RemoveRangeAsync(item => item.AnnouncementId == id);
            await this.Db.AnnouncementIndoorPublish.RemoveRangeAsync(item => item.AnnouncementId == id);
            return await this.Db.SaveChangesAsync();
        }
    }
}
