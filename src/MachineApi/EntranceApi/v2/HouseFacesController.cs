/*
 * Gives an entrance machine the face records of the houses linked to it. The paged list walks from
 * machine to HouseEntranceMachine to Face for the signed-in machine. It projects each face into
 * FaceInfo, pages the result by Id and converts it to the v1 page shape. The single lookup loads a
 * face by key and hides it unless its house is linked to the calling machine.
 */
using Application.Houses;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v2
{
    public class HouseFacesController : EntranceApiController
    {
        /// <summary>
        /// 获取楼宇人脸信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet("/api/entrance/faces")]
        public async Task<ApiResult<Page<FaceInfo>>> GetAsync([FromServices] SqlDbContext db, int pageIndex, int pageSize)
        {
            // 使用版本的分页
            return (await (from item in db.EntranceMachine
                           where item.Id == UserAccessor.User.Id
                           join he in db.HouseEntranceMachine on item.Id equals he.EntranceMachineId
                           join f in db.Face on he.HouseId equals f.HouseId
                           select new FaceInfo
                           {
                               // Each joined row pairs a face with one link row of this machine,
                               // and the projection copies only the face's own columns.
                               ExpiredData = f.ExpiredData,
                               FaceId = f.FaceId,
                               Id = f.Id,
                               HouseId = f.HouseId,
                               LastModifyTime = f.LastModifyTime,
                               CreateTime = f.CreateTime
                           })
                .ToPageAsync("Id", pageIndex, pageSize))
                .AsV1Page();
        }

        /// <summary>
        /// 根据唯一录入信息获取人脸信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id">唯一编号</param>
        /// <returns>人脸信息</returns>
        [HttpGet("/api/entrance/faces/{id}")]
        public async Task<ApiResult<Face>> GetAsync([FromServices] SqlDbContext db, string id)
        {
            var face = await db.Face.FindAsync(id);
            if (face != null)
            {
                var machineId = UserAccessor.User.Id;
                // Ownership check: a face whose house has no link row for this machine is turned
                // into null, so the caller cannot tell it apart from a missing id.
                var linked = await db.HouseEntranceMachine
                    .AnyAsync(he => he.EntranceMachineId == machineId && he.HouseId == face.HouseId);
                if (!linked)
                    face = null;
            }
            return face;
        }
    }
}
