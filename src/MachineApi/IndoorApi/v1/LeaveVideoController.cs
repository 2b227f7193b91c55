/*
 * Lets an indoor unit list or delete its recorded leave videos through the leave video service.
 * Listing builds a filter expression on room structure id and optionally narrows it by a start
 * time before handing it to the service. Deletion passes the record id straight through.
 */
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v1
{
    /// <summary>
    /// 留影拍照
    /// </summary>
    public class LeaveVideoController : IndoorApiController
    {
        private readonly Application.LeaveVideos.LeaveVideoService service;

        public LeaveVideoController(Application.LeaveVideos.LeaveVideoService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 批量查找
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="beginTime"></param>
        /// <returns></returns>
        [HttpGet("/api/indoor/leavevideo/getall")]
        public async Task<ApiResult<LeaveVideo[]>> GetLeaveVideosAsync([Required] string roomStructId, DateTime? beginTime = default)
        {
            Expression<Func<LeaveVideo, bool>> condition = item => item.RoomStructId == roomStructId;
            // Without beginTime, every record for the node is requested; with it, the filter also
            // keeps only records whose LeaveTime is at or after that time.
            if (beginTime != null)
            {
                condition = condition.And(item => item.LeaveTime >= beginTime);
            }
            // The expression is handed to the service whole, and its result is returned unchanged.
            return await this.service.FindManyAsync(condition);
        }

        /// <summary>
        /// 删除留影
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("/api/indoor/leavevideo/remove")]
        public async Task<ApiResult<bool>> RemoveLeaveVideoAsync([Required] string id)
        {
            // Deletion uses the record id alone; no room structure is checked here.
            return await this.service.DeleteAsync(id);
        }
    }
}
