/*
 * Manages calling machines through CallingMachineService. Listing returns CallingMachineView rows
 * from GetPageViewAsync, while lookup by id returns the CallingMachine model itself. Creation
 * takes a CallingMachineInput and updates take a separate CallingMachineEdit, so the two request
 * bodies can carry different fields. Deletion turns the service's count into a boolean.
 */
using Application.CallingMachines;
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
    /// 梯口机管理
    /// </summary>
    public class CallingMachinesController : AdminApiController
    {
        private readonly CallingMachineService service;

        /// <summary>
        /// 实例化梯口机管理
        /// </summary>
        public CallingMachinesController(CallingMachineService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 分页查询梯口机列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<CallingMachineView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<CallingMachineView, bool>>? exp = base.GetQueryPredicate<CallingMachineView>(true);

            // The predicate is typed on CallingMachineView, so filters refer to view properties
            // rather than model ones.
            var result = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 通过梯口机Id查询单个梯口机详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("{id}")]
        [Obsolete]
        public async Task<ApiResult<CallingMachine>> GetByIdAsync(string id)
        {
            var result = await service.FindAsync(id);
            return result;
        }

        /// <summary>
        /// 添加一个梯口机
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<CallingMachine>> AddAsync(CallingMachineInput input)
        {
            // The CallingMachine that the service creates from the input goes back to the caller.
            var result = await service.AddAsync(input);
            return result;
        }

        /// <summary>
        /// 修改梯口机
        /// </summary>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id, CallingMachineEdit input)
        {
            // The route id picks the record, and the body uses the edit shape, not the input shape
            // that AddAsync takes.
            var result = await service.UpdateAsync(id, input);
            return result;
        }

        /// <summary>
        /// 删除梯口机
        /// </summary>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var count = await service.DeleteAsync(id);
            // A count of zero yields false and any positive count yields true.
            return count > 0;
        }
    }
}
