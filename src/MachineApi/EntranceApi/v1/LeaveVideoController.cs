/*
 * Stores a video message left at an entrance machine for a room. The raw request body is written
 * to a file, and then a record links that file path to the room node and to the time given in the
 * query string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Application.LeaveVideos;
using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.EntranceApi.v1
{
    public class LeaveVideoController : EntranceApiFileController
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="roomStructId">房间id</param>
        /// <param name="leaveTime">留影时间</param>
        /// <param name="service"></param>
        /// <param name="increaseVol">增加音量</param>
        /// <returns></returns>
        [HttpPost("/api/entrance/leavevideo/save")]
        [FormToJsonIgnore]
        public async Task<ApiResult<bool>> AddAsync(
            [FromServices] LeaveVideoService service,
            [Required] string roomStructId,
            [FromQuery] DateTime leaveTime,
            [FromQuery] bool increaseVol = true)
        {
            // The body is read as the file itself rather than as form fields, and increaseVol is
            // true whenever the query omits it.
            var path = await service.SaveAsFileAsync(this.Request.Body, increaseVol);
            await service.AddAsync(path, roomStructId, leaveTime);
            return true;
        }
    }
}
