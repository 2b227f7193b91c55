/*
 * Reads the IP-to-MAC table from IPMacService for the admin API, either whole or reduced to the
 * entries whose IP address appears more than once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Core;
using Microsoft.AspNetCore.Mvc;


using Application.LocalNetworks;
using Domain.Models;


namespace HostApp.Controllers.AdminApi.v1
{
    public class IpNetsController : AdminApiController
    {
        private readonly IPMacService service;

        public IpNetsController(IPMacService service)
        {
            this.service = service;
        }

        [HttpGet]
        public async Task<ApiResult<IpMac[]>> GeIpNetsAsync()
        {
            var results = await service.GetIpNetsAsync();
        
            return results;
        }


        /// <summary>
        /// 获取重复的ipnet
        /// </summary>
        [HttpGet("Duplicates")]
        public async Task<ApiResult<IpMac[]>> GetDuplicateMacIpNetsAsync()
        {
            var results = await service.GetIpNetsAsync();

            // Entries are grouped by IP address, groups of one are dropped and the rest flattened,
            // so every entry in a clash is returned: of three entries where two share an address,
            // those two come back.
            return results.GroupBy(item => item.IPAddress)
                .Where(item => item.Count() > 1)
                .SelectMany(item => item)
                .ToArray();
        
        }
    }
}
