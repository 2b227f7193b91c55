/*
 * Passes a cloud house update straight to HouseService.UpdateAsync and returns its result as the
 * response data.
 */
using Application.Houses;
using CloudModel;
using CloudModel.Datas;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    /// <summary>
    /// 处理住户信息更新
    /// </summary>
    class UpdateHouseHandler : CloudMqttMessageHandler<DataOfHouse, bool>
    {
        /// <summary>
        /// app服务
        /// </summary>
        private readonly IServiceProvider appServices;

        public UpdateHouseHandler(IServiceProvider appServices)
        {
            this.appServices = appServices;
        }

        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.UpdateHouse;
        }

        protected override async Task<bool> HandleAsync(DataOfHouse data)
        {
            // A new scope per message gives the house service its own scoped dependencies, which
            // are disposed when the method returns.
            using var scope = this.appServices.CreateScope();
            var houseService = scope.ServiceProvider.GetService<Application.Houses.HouseService>();
            // Exceptions from the service are left to the base handler, which maps them to
            // response codes.
            return await houseService.UpdateAsync(data);
        }
    }
}
