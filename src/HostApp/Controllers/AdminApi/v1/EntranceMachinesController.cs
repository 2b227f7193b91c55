/*
 * Admin API for entrance machines: paging views, fetching, adding, updating and deleting machines,
 * listing the houses linked to one machine, and pushing reboot or debug-log requests to an online
 * machine over the local MQTT service. Machine CRUD goes through the injected
 * EntranceMachineService, while the house-link service and the MQTT service are injected per
 * action through FromServices.
 */
using Application.EntranceMachines;
using Core;
using Domain.Models;
using System;
using System.Threading.Tasks;
using Domain.Views;
using Microsoft.AspNetCore.Mvc;
using Application.Houses;
using Application.LocalMqtts;

namespace HostApp.Controllers.AdminApi.v1
{
    public class EntranceMachinesController : AdminApiController
    {
        private readonly EntranceMachineService service;

        public EntranceMachinesController(EntranceMachineService service)
        {
            this.service = service;
        }
        [HttpGet]

        public async Task<ApiResult<Page<EntranceMachineView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {

            // The filter comes from the request query string and is handed to the service together
            // with the sort expression and paging values.
            var predicate = GetQueryPredicate<EntranceMachineView>(true);
            Page<EntranceMachineView> page = await service.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        [HttpGet("{id}")]
        [Obsolete]
        public async Task<ApiResult<EntranceMachine>> GetByIdAsync(string id)
        {
            EntranceMachine model = await service.FindAsync(id);
            return model;
        }

        [HttpPost]
        public async Task<ApiResult<EntranceMachine>> AddAsync(EntranceMachineInput input,string id)
        {
            EntranceMachine model = await service.AddAsync(input,id);
            return model;
        }

        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> UpdateAsync(string id,EntranceMachineEdit input)
        {
            var ok = await service.UpdateAsync(id, input);
            return ok;
        }

        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id)
        {
            var count = await service.DeleteAsync(id);
            // The service returns a count of deleted rows; any count above zero is reported as
            // success.
            return count > 0;
        }


        [HttpGet("{id}/houses")]
        public async Task<ApiResult<Page<HouseEntranceMachineView>>> GetHouseViewPageAsync([FromServices] HouseEntranceMachineService houseEntranceMachineService,string id, int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            // The query filter is narrowed to this machine, so only links whose EntranceMachineId
            // equals the route id are paged.
            var predicate = GetQueryPredicate<HouseEntranceMachineView>(true)
                                .And(item => item.EntranceMachineId == id);
            Page<HouseEntranceMachineView> page = await houseEntranceMachineService.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        [HttpPost("{id}/reboots")]
        public async Task<ApiResult<bool>> RestartAsync([FromServices] LocalMqttService mqttService,string id)
        {

            var model = await service.FindAsync(id);
            // A missing machine and an offline one get the same failure result with the
            // device-offline message, and no message is sent.
            if (null == model || !model.IsOnline)
            {
                return new ApiResult<bool>
                {
                    Code = Code.Fail,
                    Data = false,
                    Message = Resx.deviceOffline
                };
            }
            var msg = new LocalMqttMessage { Type = LocalMessageType.Reboot };
            // The message targets only this machine's id; true is returned once the push
            // completes, and no reply from the device is awaited here.
            await mqttService.PushAsync(msg, new string[] { id });
            return true;
        }

        [HttpPost("{id}/debuglogs/{logDate}")]
        public async Task<ApiResult<bool>> DebugLogAsync([FromServices] LocalMqttService mqttService, string id,DateTime logDate)
        {

            var model = await service.FindAsync(id);
            // Same check as the reboot action: only a machine that exists and reports IsOnline
            // receives the request.
            if (null == model || !model.IsOnline)
            {
                return new ApiResult<bool>
                {
                    Code = Code.Fail,
                    Data = false,
                    Message = Resx.deviceOffline
                };
            }
            // The requested log date travels as the message's Data payload, under the EntDebugLog
            // message type.
            var msg = new LocalMqttMessage<DateTime> { Type = LocalMessageType.EntDebugLog,Data= logDate };
            await mqttService.PushAsync(msg, new string[] { id });
            return true;
        }
    }
}
