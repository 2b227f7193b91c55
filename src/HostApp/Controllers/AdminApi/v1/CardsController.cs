/*
 * Manages elevator cards through CardService: it pages card views, deletes a card, and initialises
 * a batch of card numbers against one room. A separate GET asks RoomStructService, injected per
 * request, for room structures that can still receive cards. The list's predicate is typed on
 * CardView.
 */
using Application.Houses;
using Application.RoomStructs;
using Core;
using Domain.Models;
using Domain.Views;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 电梯卡管理
    /// </summary>
    public class CardsController : AdminApiController
    {
        private readonly CardService service;

        /// <summary>
        /// 实例化电梯卡管理
        /// </summary>
        public CardsController(CardService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 分页查询电梯卡列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<CardView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<CardView, bool>>? exp = base.GetQueryPredicate<CardView>(true);

            var result = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 删除电梯卡
        /// </summary>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var count = await service.DeleteAsync(id);
            // A positive count gives true and zero gives false.
            return count > 0;
        }

        /// <summary>
        /// 获取还可以分配到更多电梯卡的楼栋单元
        /// 可以指定一个楼栋单元，表示包含这个楼栋单元
        /// </summary>
        /// <returns></returns>
        [HttpGet("EmptyRooms")]
        public async Task<ApiResult<RoomStruct[]>> GetEmptyRoomsAsync([FromQuery] string roomStructId, [FromServices] RoomStructService structService)
        {
            // roomStructId is bound from the query string and passed straight to the service,
            // which decides what an absent value means.
            var result = await structService.GetEmptyRoomsAsync(roomStructId);
            return result;
        }

        /// <summary>
        /// 分配电梯卡
        /// </summary>
        /// <param name="roomId">分配到的楼栋单元或地下车库</param>
        /// <param name="cardNos">卡号列表</param>
        /// <returns></returns>
        [HttpPost("batchInit")]
        public async Task<ApiResult<bool>> BatchInitAsync([Required] string roomId, string[] cardNos)
        {
            // The target id and the whole card number array go to the service in one call, and the
            // boolean it returns is passed back unchanged.
            var result = await service.BatchInitAsync(roomId, cardNos);
            return result;
        }
    }
}
