/*
 * Admin endpoints for entrance machines: paging views, a lookup by id, a search for the local
 * install address, single and batch creation, update and deletion. Single and batch creation both
 * call the same AddAsync on the service with an array of inputs and return how many records it
 * hands back. Batch creation expands one request into a machine per room node and per count.
 * Update and delete turn the service results into simple counts or flags.
 */
using Application.RoomEntranceMachines;
using Core;
using Core.Web;
using Domain.Models;
using Domain.Views;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{

    /// <summary>
    /// 梯口机管理接口
    /// </summary>
    public class RoomEntranceMachinesController : AdminApiController
    {
        private readonly RoomEntranceMachineService service;

        /// <summary>
        /// 梯口机管理接口服务
        /// </summary>
        /// <param name="service"></param>
        public RoomEntranceMachinesController(RoomEntranceMachineService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取梯口机列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<RoomEntranceMachineView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            // The predicate is typed on the view model, so filters apply to view fields rather
            // than the stored entity.
            Expression<Func<RoomEntranceMachineView, bool>> predicate = GetQueryPredicate<RoomEntranceMachineView>();
            var page = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 获取梯口机
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Obsolete]
        [HttpGet("{id}")]
        public async Task<ApiResult<RoomEntranceMachine>> GetAsync(string id)
        {
            // Kept for existing callers only; it is marked obsolete and returns the raw entity.
            var entity = await service.FindAsync(id);
            return entity;
        }

        /// <summary>
        /// 获取本机梯口机安装路由
        /// </summary>
        /// <returns></returns>
        [HttpGet("uri")]
        public async Task<ApiResult<Uri>> SearchAsync([FromServices] RoomEntranceMachineSearcher searcher)
        {
            // The searcher is injected per request; its result is returned as is.
            var result = await searcher.SearchAsync();
            return result;
        }

        /// <summary>
        /// 添加梯口机
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<int>> AddAsync([Required] RoomEntranceMachineInput input)
        {
            // Wraps the single input in a one-element array so the same batch path is used; the
            // result is the count the service returns, normally 1.
            var result = await service.AddAsync(new[] { input });
            return result.Length;
        }

        /// <summary>
        /// 批量添加梯口机
        /// </summary>
        /// <param name="batchInput"></param>
        /// <returns></returns>
        [HttpPost("batch")]
        public async Task<ApiResult<int>> AddAsync([Required] RoomEntranceMachineBatchInput batchInput)
        {
            var inputs = new List<RoomEntranceMachineInput>();
            // One machine is generated per room node for each number from 1 to CountPerRoom: two
            // room ids with a count of 3 give six inputs named "1", "2", "3" under each room.
            foreach (var roomStructId in batchInput.RoomStructIds)
            {
                // A CountPerRoom of zero or less adds nothing for that room, and the service is
                // then called with fewer or no inputs.
                for (int i = 1; i <= batchInput.CountPerRoom; i++)
                {
                    var input = new RoomEntranceMachineInput()
                    {
                        RoomStructId = roomStructId,
                        Name = i.ToString(),
                        UseIntercom = batchInput.UseIntercom,
                        NightEndHour = batchInput.NightEndHour,
                        NightStartHour = batchInput.NightStartHour
                    };
                    inputs.Add(input);
                }
            }
            // All generated inputs go to the service in one call; the reply is the number of
            // machines it returns.
            var result = await service.AddAsync(inputs.ToArray());
            return result.Length;
        }

        /// <summary>
        /// 更新梯口机
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<int>> UpdateAsync(string id, [Required] RoomEntranceMachineEdit input)
        {
            var model = await service.UpdateAsync(id, input);
            // A null result from the service is reported as 0, anything else as 1.
            return model == null ? 0 : 1;
        }

        /// <summary>
        /// 删除梯口机
        /// </summary>
        /// <param name="id">梯口机id</param>
        /// <returns></returns>
        /// <response code="200">返回true表示删除成功，返回false表示删除失败</response>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var result = await service.DeleteAsync(id);
            // Any positive count from the service counts as a successful delete.
            return result > 0;
        }
    }
}
