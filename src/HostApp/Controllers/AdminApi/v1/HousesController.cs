/*
 * Admin API for houses and what is attached to a house: cards, faces, entrance machine links and
 * building/unit room links, plus paged house views and house CRUD. House CRUD uses the injected
 * HouseService field, while each sub-resource action receives its own service through
 * FromServices. The route id names the house and is passed on as the owner when listing or
 * creating, and adding room links also links entrance machines found for those rooms.
 */
using System;
using System.Linq;
using System.Threading.Tasks;


using Core;

using Domain.Models;
using Domain.Views;

using Microsoft.AspNetCore.Mvc;

using Application;
using Application.Houses;
using Application.RoomStructs;

namespace HostApp.Controllers.AdminApi.v1
{
    public class HousesController : AdminApiController
    {
        private readonly HouseService service;

        [HttpGet("{id}/Cards")]
        public async Task<ApiResult<Card[]>> GetCards([FromServices] CardService CardService, string id)
        {
            // Returns every card whose HouseId matches, with no paging.
            var cards = await CardService.FindManyAsync(item => item.HouseId == id);
            return cards;
        }

        [HttpPost("{id}/Cards")]
        public async Task<ApiResult<Card>> AddAsync([FromServices] CardService cardService, string id, CardInput input)
        {
            Card model = await cardService.AddAsync(id, input);
            return model;
        }

        [HttpPut("{id}/Cards/{cardId}")]
        public async Task<ApiResult<Card>> UpdateAsync([FromServices] CardService cardService, string id,string cardId, CardEdit card)
        {
            // Only cardId identifies the card here; the house id from the route is not passed to
            // the service.
            Card model = await cardService.UpdateAsync(cardId, card);
            return model;
        }

        [HttpDelete("{id}/Cards/{cardId}")]

        public async Task<ApiResult<bool>> DeleteAsync([FromServices] CardService CardService, string id, string cardId)
        {
            // Deletion is by cardId alone; a count above zero becomes true.
            var count = await CardService.DeleteAsync(cardId);
            return count > 0;
        }


        public HousesController(HouseService service)
        {
            this.service = service;
        }

        [HttpGet]
        public async Task<ApiResult<Page<HouseView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            var predicate = GetQueryPredicate<HouseView>(true);

            Page<HouseView> page = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);

            return page;
        }

        [HttpGet("{id}")]
        [Obsolete]
        public async Task<ApiResult<House>> GetByIdAsync(string id)
        {
            House model = await service.FindAsync(id);
            return model;
        }



        [HttpPost]
        public async Task<ApiResult<House>> AddAsync(string id, HouseInput input)
        {
            // Note the argument order: the service takes the input first and the optional id
            // second.
            House model = await service.AddAsync(input,id);

            return model;
        }

        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id, HouseInput input)
        {
            var ok = await service.UpdateAsync(id, input);
            return ok;
        }

        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var count = await service.DeleteAsync(id);
            return count > 0;
        }

        [HttpGet("{id}/faces")]
        public async Task<ApiResult<Face[]>> GetFaces([FromServices] FaceService faceService, string id)
        {

            // Returns all faces of the house, unpaged.
            var faces = await faceService.FindManyAsync(item=>item.HouseId==id);
            return faces;
        }

        [HttpPost("{id}/faces")]
        public async Task<ApiResult<Face>> AddAsync([FromServices] FaceService faceService, string id, FaceInput input,string faceId)
        {
            Face model = await faceService.AddAsync(id,input,faceId);
            return model;
        }

        [HttpPut("{id}/faces/{faceId}")]
        public async Task<ApiResult<bool>> UpdateAsync([FromServices] FaceService faceService, string id, string faceId, DateTime? expiredData)
        {

            // Only the face's expiry date is changed; a null expiredData is passed to the service
            // as is.
            var ok = await faceService.UpdateAsync(faceId, expiredData);


            return ok;
        }

        [HttpDelete("{id}/faces/{faceId}")]
        public async Task<ApiResult<bool>> DeleteAsync([FromServices] FaceService faceService, string id, string faceId)
        {
            var count = await faceService.DeleteAsync( faceId);
            return count > 0;
        }

        /// <summary>
        /// 获取住户的门禁机
        /// </summary>
        [HttpGet("{id}/entranceMachines")]
        public async Task<ApiResult<HouseEntranceMachineView[]>> GetHouseEntranceMachines([FromServices] HouseEntranceMachineService houseEntranceMachineService, string id)
        {

            // Lists the machine link views for the house with no paging.
            var results = await houseEntranceMachineService.GetManyAsync(item => item.HouseId == id);
            return results;
        }

        [HttpPost("{id}/entranceMachines")]
        public async Task<ApiResult<int>> AddAsync([FromServices] HouseEntranceMachineService houseEntranceMachineService,
            string id, params string[] entranceMachineIds)
        {

            // Every id in entranceMachineIds is linked to the house in one call, and the service's
            // returned count is sent back.
            var result = await houseEntranceMachineService.AddAsync(id, entranceMachineIds);
            return result;
        }

        [HttpDelete("{id}/entranceMachines/{machineId}")]
        public async Task<ApiResult<bool>> DeleteAsync([FromServices] HouseEntranceMachineService houseEntranceMachineService,
            string id,string machineId)
        {
            // The link is identified by the pair of house id and machine id.
            var count = await houseEntranceMachineService.DeleteAsync(id, machineId);
            return count > 0;
        }


        /// <summary>
        /// 获取住户的楼栋单元列表
        /// </summary>
        [HttpGet("{id}/HouseRooms")]
        public async Task<ApiResult<HouseRoomView[]>> GetHouseRooms([FromServices] HouseRoomService houseRoomService, string id)
        {
            var houseRooms = await houseRoomService.GetManyAsync(item => item.HouseId == id);
            return houseRooms;
        }

        /// <summary>
        /// 添加住户与楼栋单元关系
        /// 并自动关联相应楼栋的门禁机
        /// </summary>
        [HttpPost("{id}/HouseRooms")]
        public async Task<ApiResult<int>> AddAsync(
            [FromServices] HouseRoomService houseRoomService,
            [FromServices] HouseEntranceMachineService houseEntranceMachineService,
            [FromServices] RoomStructService roomStructService,
            string id, string[] roomStructIds)
        {

            // The room links are created first; their count is what this action returns, however
            // many machine links follow.
            var count = await houseRoomService.AddAsync(id, roomStructIds);

            // Asks the room-structure service for the entrance machine ids tied to the parents of
            // the chosen rooms.
            var emIds = await roomStructService.GetParentsMachineIdsAsync<EntranceMachine>(roomStructIds);

            // Reads only the EntranceMachineId values of the house's existing machine links.
            var oldIds = await houseEntranceMachineService.FindManyAsync(item => item.HouseId == id, item => item.EntranceMachineId);

            // Except drops already-linked machines and duplicates, so no link is created twice: if
            // emIds is {A, B, B} and oldIds is {B}, ids is {A}.
            var ids = emIds.Except(oldIds).ToArray();
            // With nothing new to link, the add call is skipped entirely.
            if (ids.Length > 0) {
                await houseEntranceMachineService.AddAsync(id,ids);
            }

            return count;
        }

        /// <summary>
        /// 删除住户的楼栋单元
        /// 不会影响到相应的门禁机
        /// </summary>
        [HttpDelete("{id}/HouseRooms/{roomId}")]
        public async Task<ApiResult<bool>> DeleteAsync([FromServices] HouseRoomService HouseRoomService, string id, string roomId)
        {
           // The link is matched by house id and roomId together; any count above zero becomes
           // true.
           var count = await HouseRoomService.DeleteAsync(id, roomId);
            return count > 0;
        }
    }
}
