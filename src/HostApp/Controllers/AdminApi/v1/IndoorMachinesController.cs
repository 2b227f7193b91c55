/*
 * Admin API for indoor machines: paging views, fetching one, adding one, bulk-adding by room
 * structure ids, and deleting one or many, all delegated to the injected IndoorMachineService.
 */
using Application.IndoorMachines;
using Core;
using Domain.Models;
using System;
using System.Threading.Tasks;
using Domain.Views;
using Microsoft.AspNetCore.Mvc;
using Application;
using Application.LocalMqtts;
using Application.Houses;
using Application.RoomStructs;

namespace HostApp.Controllers.AdminApi.v1
{
    public class IndoorMachinesController : AdminApiController
    {
        private readonly IndoorMachineService service;

        public IndoorMachinesController(IndoorMachineService service)
        {
            this.service = service;
        }
        [HttpGet]

        public async Task<ApiResult<Page<IndoorMachineView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {

            var predicate = GetQueryPredicate<IndoorMachineView>(true);
            Page<IndoorMachineView> page = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        [HttpGet("{id}")]
        [Obsolete]
        public async Task<ApiResult<IndoorMachine>> GetByIdAsync(string id)
        {
            IndoorMachine model = await service.FindAsync(id);
            return model;
        }

        [HttpPost]
        public async Task<ApiResult<int>> AddAsync(IndoorMachineInput input,string id = null)
        {
            // The service's result is discarded; the action reports 1 once the add call completes
            // without throwing.
            await service.AddAsync(input, id);
            
            return 1;
        }


        [HttpPost("Batch")]
        public async Task<ApiResult<int>> BatchAddAsync(string[] roomStructIds,int subCount = 0)
        {
            // Both arguments go straight to the service, subCount defaulting to 0, and the
            // service's returned count is passed back.
            var count = await service.BatchAddAsync(roomStructIds,subCount);
            return count;
        }

        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            // A single id is wrapped in a one-element array so it reuses the bulk delete path;
            // success means at least one row was removed.
            var count = await service.DeleteAsync(new string[] { id });
            return count > 0;
        }

        [HttpDelete]
        public async Task<ApiResult<int>> DeleteAsync(string[] id)
        {
            // The bulk form returns the raw count, so callers can compare it with how many ids
            // they sent.
            var count = await service.DeleteAsync(id);
            return count;
        }
    }
}
