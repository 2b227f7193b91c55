/*
 * Returns the announcements published to the parent of a given room structure node. The node is
 * looked up first, and its ParentId then filters the publish records that are joined to
 * announcements.
 */
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v1
{
    /// <summary>
    /// 告示
    /// </summary>
    public class AnnouncementController : IndoorApiController
    {
        private readonly SqlDbContext db;

        /// <summary>
        /// 告示
        /// </summary>
        /// <param name="db"></param>
        public AnnouncementController(SqlDbContext db)
        {
            this.db = db;
        }

        /// <summary>
        /// 获取同房屋的信息
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <returns></returns>

        [HttpGet("/api/indoor/announcement/getall")]
        public async Task<ApiResult<Announcement[]>> GetAllAsync([Required] string roomStructId)
        {
            // FindAsync looks up by primary key, so roomStructId must be the node's key.
            var self = await this.db.RoomStruct.FindAsync(roomStructId);
            if (self == null)
            {
                // An unknown node gives an empty array rather than an error.
                return new Announcement[0];
            }
            // The join yields one row per publish record, so Distinct collapses repeats. For
            // example, two publish rows under the same parent for one announcement still return it
            // once.
            return await this.db.Announcement.Join(
                this.db.AnnouncementIndoorPublish.Where(item => item.RoomStructId == self.ParentId),
                a => a.Id,
                ap => ap.AnnouncementId,
                (a, ap) => a).AsNoTracking().Distinct().ToArrayAsync();
        }
    }
}
