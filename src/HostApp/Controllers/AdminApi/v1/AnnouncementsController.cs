/*
 * Manages announcements through AnnouncementService: paging, lookup by id, create, update and
 * delete. It also publishes an announcement through two ReleaseAsync overloads that differ only by
 * route. One adds indoor room structure ids and the other adds entrance machine ids, and each gets
 * its publish service from dependency injection per request. GetSelectedNodeIdsAsync reads both
 * kinds of publish rows back and lists every node an announcement was sent to.
 */
using Application.Announcements;
using Core;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 公告管理
    /// </summary>
    public class AnnouncementsController : AdminApiController
    {
        private readonly AnnouncementService service;

        /// <summary>
        /// 实例化公告管理
        /// </summary>
        public AnnouncementsController(AnnouncementService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 分页查询公告
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<Announcement>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<Announcement, bool>>? exp = base.GetQueryPredicate<Announcement>(true);

            var result = await service.GetPageAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 通过主键查询单个公告详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("{id}")]
        [Obsolete]
        public async Task<ApiResult<Announcement>> GetByIdAsync(string id)
        {
            var result = await service.FindAsync(id);
            return result;
        }

        /// <summary>
        /// 添加一个公告
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<Announcement>> AddAsync(string? id, AnnouncementInput input)
        {
            // The optional id comes first in the action's signature but second in the service
            // call, after the input.
            var result = await service.AddAsync(input, id);
            return result;
        }

        /// <summary>
        /// 修改公告
        /// </summary>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id, AnnouncementInput input)
        {
            // The id comes from the route, and the body uses AnnouncementInput, the same shape
            // that AddAsync takes for creation.
            var result = await service.UpdateAsync(id, input);
            return result;
        }

        /// <summary>
        /// 删除公告
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var count = await service.DeleteAsync(id);
            // True only when the service reports at least one row removed.
            return count > 0;
        }

        /// <summary>
        /// 发布公告
        /// </summary>
        /// <returns></returns>
        [HttpPost("{announcementId}/indoorMachines")]
        public async Task<int> ReleaseAsync([FromServices] AnnouncementIndoorPublishService publishService, string announcementId, params string[] roomStructIds)
        {
            // Returns the raw count from BatchAddAsync rather than an ApiResult, so callers of
            // this route and of the entrance-machine route read a plain integer.
            var count = await publishService.BatchAddAsync(announcementId, roomStructIds);
            return count;
        }

        /// <summary>
        /// 发布公告
        /// </summary>
        /// <returns></returns>
        [HttpPost("{announcementId}/entranceMachines")]
        public async Task<int> ReleaseAsync([FromServices] AnnouncementPublishService publishService, string announcementId, params string[] entranceMachineIds)
        {
            var count = await publishService.BatchAddAsync(announcementId, entranceMachineIds);
            return count;
        }

        /// <summary>
        /// 获取公告发布的结构树节点Id
        /// 包含下级机构标识
        /// </summary>
        /// <param name="announcementId"></param>
        /// <returns></returns>
        [HttpGet("{announcementId}/SelectedNodeIds")]
        public async Task<string[]> GetSelectedNodeIdsAsync(string announcementId, [FromServices] SqlDbContext db)
        {
            // Both projections stay as composed queries and run only at ToArrayAsync. Union
            // returns distinct ids, so entrance ids {A, B} and room ids {B, C} give {A, B, C}.
            var query1 = db.AnnouncementPublish.Where(item => item.AnnouncementId == announcementId).Select(x => x.EntranceMachineId);
            var query2 = db.AnnouncementIndoorPublish.Where(item => item.AnnouncementId == announcementId).Select(x => x.RoomStructId);
            // The two columns share one string type, so entrance machine ids and room structure
            // ids end up in one array, and nothing marks which kind each id is.
            var result = await query1.Union(query2).ToArrayAsync();
            return result;
        }
    }
}
