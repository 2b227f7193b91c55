/*
 * Reads the room-structure tree. One action returns a node's direct children straight from the
 * database, and the other returns all descendants through RoomStructService. Both sort by the
 * number segments of FullName and start at RoomStruct.RootId when no parentId is given.
 */
using System.Linq;
using System.Threading.Tasks;
using Application.RoomStructs;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace MachineApi.Controllers.CommonApi.v1
{
    public class RoomStructController : ApiController
    {
        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        [HttpGet("/api/roomstruct/getchildren")]
        public async Task<ApiResult<RoomStruct[]>> GetChildrenAsync([FromServices] SqlDbContext db, string parentId = RoomStruct.RootId)
        {
            // Only rows whose ParentId equals parentId are read, so grandchildren are excluded,
            // and the rows are loaded without change tracking.
            var items = await db.RoomStruct
                .Where(item => item.ParentId == parentId)
                .AsNoTracking()
                .ToArrayAsync();
            // The sorting runs in memory on the fetched array, after the query has completed.
            var sortItems = items.OrderByNumberSegments(item => item.FullName);
            return sortItems.ToArray();
        }

        /// <summary>
        /// 获取所有子孙节点
        /// </summary>
        /// <param name="service"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        [HttpGet("/api/roomstruct/getallchildren")]
        public async Task<ApiResult<RoomStruct[]>> GetAllChildrenAsync([FromServices] RoomStructService service, string parentId = RoomStruct.RootId)
        {
            var children = await service.GetChildrensAsync(parentId);
            var sortItems = children.OrderByNumberSegments(item => item.FullName);
            return sortItems.ToArray();
        }
    }
}
