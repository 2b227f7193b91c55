using Application.Houses;
using CloudModel;
using CloudModel.Datas;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    /// <summary>
    /// 获取机构信息
    /// </summary>
    partial class GetMachineHandler : CloudMqttMessageHandler<DataOfTel, Machine[]>
    {
        /// <summary>
        /// app服务
        /// </summary>
        private readonly IServiceProvider appServices;

        public GetMachineHandler(IServiceProvider appServices)
        {
            this.appServices = appServices;
        }

        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.Machine;
        }
    }
}
