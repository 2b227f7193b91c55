/*
 * Stores the version details an indoor unit reports about itself by copying the reported fields
 * onto the stored machine record and saving. If the record already holds a different MAC address,
 * the update still goes through, but the response carries a message naming the earlier address.
 */
using Domain;
using Domain.Dtos;
using Microsoft.AspNetCore.Mvc;
using QMapper;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v2
{

    public class MachineController : ApiController
    {
        private readonly SqlDbContext db;

        public MachineController(SqlDbContext db)
        {
            this.db = db;
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        [HttpPut("/api/indoor/indoormachine/{id}/version")]
        public async Task<ApiResult<bool>> SetVersionsAsync([Required] string id, VersionInfo version)
        {
            string? message = null;
            var machine = await this.db.IndoorMachine.FindAsync(id);
            if (machine != null)
            {
                // An empty stored MAC counts as unused, so the first report from any device never
                // sets the message.
                if (!string.IsNullOrEmpty(machine.MacAddress) && machine.MacAddress != version.MacAddress)
                {
                    message = $"该记录已被{machine.MacAddress}设备使用过";
                }
                // The fields are mapped onto the tracked entity, so SaveChangesAsync below writes
                // them.
                version.AsMap().To(machine);
            }
            // Data is false when no row changed, which includes an id that matched no machine.
            // Code is NoError in every case.
            var result = await db.SaveChangesAsync() > 0;
            return new ApiResult<bool>
            {
                Code = Code.NoError,
                Data = result,
                Msg = message,
            };
        }

    }
}
