/*
 * Lists the houses linked to a room structure node through the HouseRoom link table, returned as
 * untracked entities.
 */
using Domain;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v1
{
    /// <summary>
    /// 房屋
    /// </summary>
    public class HouseController : ApiController
    {
        /// <summary>
        /// 获取同房屋的信息
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        [HttpGet("/api/indoor/house/getall")]
        public async Task<ApiResult<House[]>> GetHouseAsync([Required] string roomStructId, [FromServices] SqlDbContext db)
        {
            // This filter is deferred and runs only as part of the join below.
            var houseRooms = db.HouseRoom.Where(item => item.RoomStructId == roomStructId);
            // Each matching link row yields its house, with no Distinct applied, so a house linked
            // to the node by two rows appears twice.
            var houses = await houseRooms.Join(
                db.House,
                hr => hr.HouseId,
                h => h.Id,
                (hr, h) => h)
                .AsNoTracking()
                .ToArrayAsync();

            return houses;
        }
    }
}
