/*
 * Pages and deletes announcement publish records for two kinds of target, entrance machines and
 * indoor machines. Each kind has its own injected service. Each GET route gets an optional
 * predicate from the base controller's GetQueryPredicate and passes it, with the sort string and
 * page numbers, to the matching service's GetPageViewAsync, which returns view rows. Each DELETE
 * route forwards a set of ids and reports the outcome as a boolean.
 */
using Application.Announcements;
using Core;
using Domain.Models;
using Domain.Views;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 公告发布管理
    /// </summary>
    public class AnnouncementPublishesController : AdminApiController
    {
        /// <summary>
        /// Serves only the EntranceMachines routes; the indoor service below serves only the
        /// IndoorMachines routes, and no action touches both.
        /// </summary>
        private readonly AnnouncementPublishService service;
        private readonly AnnouncementIndoorPublishService indoorPublishService;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="service"></param>
        /// <param name="indoorPublishService"></param>
        public AnnouncementPublishesController(AnnouncementPublishService service, AnnouncementIndoorPublishService indoorPublishService)
        {
            this.service = service;
            this.indoorPublishService = indoorPublishService;
        }

        /// <summary>
        /// 分页查询公告发布
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet("EntranceMachines")]
        public async Task<ApiResult<Page<AnnouncementPublishView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<AnnouncementPublishView, bool>>? exp = base.GetQueryPredicate<AnnouncementPublishView>(true);

            // orderBy is "CreateTime desc" when the query omits it, and the predicate may be null;
            // whatever the service returns goes back as the action's ApiResult.
            var result = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 删除公告发布
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("EntranceMachines")]
        public async Task<ApiResult<bool>> DeleteAsync(params string[] id)
        {
            var count = await service.DeleteAsync(id);
            // True when the service reports a count above zero, so a request naming three ids of
            // which only one is removed still returns true; a count of zero gives false.
            return count > 0;
        }

        /// <summary>
        /// 分页查询公告发布
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet("IndoorMachines")]
        public async Task<ApiResult<Page<AnnouncementIndoorPublishView>>> GetIndoorPublishPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<AnnouncementIndoorPublishView, bool>>? exp = base.GetQueryPredicate<AnnouncementIndoorPublishView>(true);

            var result = await indoorPublishService.GetPageViewAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 删除公告发布
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("IndoorMachines")]
        public async Task<ApiResult<bool>> DeleteIndoorPublishAsync(params string[] id)
        {
            var count = await indoorPublishService.DeleteAsync(id);
            // Same rule as the entrance-machine delete: any positive count yields true and zero
            // yields false.
            return count > 0;
        }
    }
}
