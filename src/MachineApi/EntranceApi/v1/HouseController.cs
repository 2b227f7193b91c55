/*
 * Lists the houses, rooms, cards and faces reachable from the calling entrance machine, one page
 * at a time, and passes face-photo id requests and uploads through to FaceService. Each list query
 * keeps the EntranceMachine row whose Id equals UserAccessor.User.Id, follows the
 * HouseEntranceMachine links to house ids, then joins the target table on that house id. Paging is
 * done by ToPageAsync with the CreateTime field name, and its result is wrapped by AsV1Page.
 */
using Application;
using Application.Houses;
using Core;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Principal;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v1
{
    public class HouseController : EntranceApiController
    {
        private readonly SqlDbContext db;
        private readonly FaceService faceService;
        public HouseController(SqlDbContext db, FaceService faceService)
        {
            this.db = db;
            this.faceService = faceService;
        }

        [HttpGet("/api/entrance/house/getpage")]
        public async Task<ApiResult<Page<House>>> GetHousePageAsync(int pageIndex, int pageSize)
        {
            // The first join pairs the machine with each of its house links, and the second swaps
            // each link for the House row it names, so a machine with no links gets an empty page.
            return (await db.EntranceMachine.Where(item=>item.Id == UserAccessor.User.Id)
                .Join(db.HouseEntranceMachine, e=>e.Id,he=>he.EntranceMachineId, (e,he)=>new{e,he})
                .Join(db.House, h=>h.he.HouseId, h=>h.Id, (h,h2)=>h2).ToPageAsync("CreateTime", pageIndex, pageSize)).AsV1Page();
        }
        
        [HttpGet("/api/entrance/houseroom/getpage")]
        public async Task<ApiResult<Page<HouseRoom>>> GetHouseRoomPageAsync(int pageIndex, int pageSize)
        {
            return (await db.EntranceMachine.Where(item=>item.Id == UserAccessor.User.Id)
                    .Join(db.HouseEntranceMachine, e=>e.Id,he=>he.EntranceMachineId, (e,he)=>new{e,he})
                    .Join(db.HouseRoom, h=>h.he.HouseId, hr=>hr.HouseId, (h,hr)=>hr).ToPageAsync("CreateTime", pageIndex, pageSize)).AsV1Page();
        }

        [HttpGet("/api/entrance/card/getpage")]
        public async Task<ApiResult<Page<Card>>> GetCardPageAsync(int pageIndex, int pageSize)
        {
            return (await db.EntranceMachine.Where(item=>item.Id == UserAccessor.User.Id)
                    .Join(db.HouseEntranceMachine, e=>e.Id,he=>he.EntranceMachineId, (e,he)=>new{e,he})
                    .Join(db.Card, h=>h.he.HouseId, c=>c.HouseId, (h,c)=>c).ToPageAsync("CreateTime", pageIndex, pageSize)).AsV1Page();
        }

        [HttpGet("/api/entrance/face/getpage")]
        public async Task<ApiResult<Page<Face>>> GetPageFaceAsync(int pageIndex, int pageSize)
        {
            return (await db.EntranceMachine.Where(item=>item.Id == UserAccessor.User.Id)
                .Join(db.HouseEntranceMachine, e=>e.Id,he=>he.EntranceMachineId, (e,he)=>new{e,he})
                .Join(db.Face, h=>h.he.HouseId, c=>c.HouseId, (h,c)=>c).ToPageAsync("CreateTime", pageIndex, pageSize)).AsV1Page();
        }

        /// <summary>
        /// 获取图片id 上传照片专用
        /// </summary>
        [HttpGet("/api/entrance/face/faceId")]
        public async Task<ApiResult<uint>> GetFaceIdAsync()
        {
            // No machine or house filter applies here, and the value comes straight from
            // FaceService.
            return await faceService.GetFaceIdForHanwangAsync();
        }

        /// <summary>
        /// 设置人脸照片
        /// </summary>
        [HttpPost("/api/entrance/face/setface")]
        public async Task<ApiResult<bool>> SetFaceAsync(FaceInputForHanwang face)
        {
            return await faceService.SetFaceForHanwangAsync(face);
        }
    }
}
