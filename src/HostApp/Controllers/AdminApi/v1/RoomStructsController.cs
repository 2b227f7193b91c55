/*
 * Admin endpoints for the room structure tree of community, building, unit and room nodes. Each
 * action passes its arguments to RoomStructService and returns the result, turning the delete
 * count into a flag. Two tree views exist: one that can include or leave out room nodes, and one
 * grouped by entrance machine.
 */
using Application.RoomStructs;
using Core;
using Core.Web;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 房间点位
    ///<para>房间结构由楼栋、单元组成。节点表示小区、楼栋、单元、房间等结构的节点</para>
    ///<para>小区--》楼栋--》单元--》房间</para>
    /// </summary>
    public class RoomStructsController : AdminApiController
    {
        private readonly RoomStructService service;

        /// <summary>
        /// 房间结构
        /// </summary>
        public RoomStructsController(RoomStructService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取树形结构点位图
        /// </summary>
        /// <param name="isIncludeRoom"></param>
        /// <returns>返回一颗树</returns>
        [HttpGet("Trees")]
        public async Task<ApiResult<RoomStructDto[]>> GetRoomStructTreeAsync(bool isIncludeRoom = false)
        {
            // When isIncludeRoom is false, as by default, the returned tree stops above the room
            // level.
            var result = await service.GetRoomStructTreeAsync(isIncludeRoom);
            return result;
        }

        /// <summary>
        /// 按梯口机获取树形结构
        /// </summary>
        /// <returns></returns>
        [HttpGet("MachineTrees")]
        public async Task<ApiResult<RoomStructDto[]>> GetRoomStructTreeAsync()
        {
            // Same result type as the plain tree, but built by the service from entrance machines.
            var result = await service.GetTreeByMachineAsync();
            return result;
        }

        /// <summary>
        /// 根据Id获取节点
        /// </summary>
        /// <param name="id">类型：字符串</param>
        /// <returns></returns>
        [HttpGet("{id}")]
        [NonAction]
        public async Task<ApiResult<RoomStruct>> GetByIdAsync(string id)
        {
            // NonAction keeps this method from being routed, so the HttpGet route on it is never
            // reached over HTTP.
            var entity = await service.FindAsync(id);
            return entity;
        }

        /// <summary>
        /// 创建节点
        /// </summary>
        /// <param name="id">节点id</param>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<RoomStruct>> AddAsync(string id, RoomStructInput input)
        {
            // The id argument is passed after the input, the reverse of the parameter order here.
            var entity = await service.AddAsync(input, id);
            return entity;
        }

        /// <summary>
        /// 批量生成节点
        /// </summary>
        /// <param name="structNodeRanges"></param>
        /// <returns></returns>
        [HttpPost("Batch")]
        public async Task<ApiResult<int>> BatchAddAsync(StructNodeRange[] structNodeRanges)
        {
            // The result is the count from the service for the whole array of ranges sent in one
            // request.
            var result = await service.BatchAddAsync(structNodeRanges);
            return result;
        }

        /// <summary>
        /// 更新节点
        /// </summary>
        /// <param name="id">节点id</param>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id, RoomStructEdit input)
        {
            // The service's boolean is returned unchanged.
            var result = await service.UpdateAsync(id, input);
            return result;
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="id">节点id</param>
        /// <returns></returns>
        /// <response code="200">返回true表示删除成功，返回false表示删除失败</response>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var result = await service.DeleteAsync(id);
            // Any positive count from the service is reported as a successful delete.
            return result > 0;
        }
    }
}
