/*
 * Records the IP address a device reports and tells the device whether that address is already
 * held by another device.
 */
using Application.IpHelpers;
using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.CommonApi.v1
{
    public class AddressRecordsController : ApiController
    {

        /// <summary>
        /// 发送IP记录
        /// </summary>
        /// <param name="ipNet"></param>
        /// <returns></returns>
        [HttpPost("/api/addressrecords")]
        public ApiResult<bool> Post(IpNet ipNet, [FromServices] AddressRecordService service)
        {
            if (service.Add(ipNet) == false)
            {
                // Code stays NoError, Data is false, and the message reads "{address} is already
                // used by another device".
                return new ApiResult<bool>() { Code = Code.NoError, Data = false, Msg = $"{ipNet.IPAddress}已被其它设备使用" };
            }
            return true;
        }

    }
}
