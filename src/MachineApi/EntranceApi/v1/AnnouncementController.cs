/*
 * Serves entrance machines the community announcements published to them, using the signed-in
 * machine's id from UserAccessor to pick rows in the publish table.
 */
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v1
{
    public class AnnouncementController : EntranceApiController
    {
        /// <summary>
        /// 获取小区公告
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        [HttpGet("/api/entrance/announcement/getall")]
        public async Task<ApiResult<Announcement[]>> GetAsync([FromServices] SqlDbContext db)
        {
            // Joining through AnnouncementPublish keeps only this machine's announcements, and
            // Distinct collapses repeats when one announcement has several publish rows for the
            // same machine.
            return await (from a in db.Announcement
                          join ap in db.AnnouncementPublish.Where(item => item.EntranceMachineId == UserAccessor.User.Id)
                          on a.Id equals ap.AnnouncementId
                          select a)
                          .AsNoTracking()
                          .Distinct()
                          .ToArrayAsync();
        }
    }
}
