/*
 * Lets an entrance machine find where it may show media and what to show there. Positions come
 * from joining the signed-in machine's type to MediaPositionEqType, keeping only enabled
 * MediaPosition rows. The contents for a chosen position are fetched through MediaContentService.
 */
using Application.Medias;
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.EntranceApi.v2
{
    public class MediasController : EntranceApiController
    {
        /// <summary>
        /// 获取媒体位置
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        [HttpGet("api/entrance/media/positions")]
        public async Task<ApiResult<MediaPosition[]>> GetMediaPositionsAsync([FromServices] SqlDbContext db)
        {
            // The id comes from the logged-in machine, so a machine only ever sees the positions
            // allowed for its own type.
            var machineId = UserAccessor.User.Id;

            // 查出当前设备类型可用的媒体位置
            return await (from eq in db.EntranceMachine.Where(item => item.Id == machineId)
                          join mpe in db.MediaPositionEqType on eq.Type equals mpe.EqType
                          join mp in db.MediaPosition.Where(item => item.Enable) on mpe.PositionId equals mp.Id
                          select mp).ToArrayAsync();
        }

        /// <summary>
        /// 获取媒体广告
        /// </summary>
        /// <param name="positionId">位置编码</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ApiException"></exception>
        /// <returns></returns>
        [HttpGet("api/entrance/media/contents/{positionId}")]
        public async Task<ApiResult<MediaContent[]>> GetMediaContentsAsync([FromServices] MediaContentService service, string positionId)
        {
            // positionId is passed through unchanged; this action adds no check of its own.
            return await service.GetByPositionIdAsync(positionId);
        }
    }
}
