/*
 * Handles a cloud delete-face message. It finds the house whose Telephone equals the given phone
 * and removes every face record tied to that house through FaceService. Each call opens its own
 * service scope, so the database context and the face service live only for that message.
 */
using CloudModel;
using CloudModel.Datas;

using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Application.Houses;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    /// <summary>
    /// 处理删除住户人脸
    /// </summary>
    class DeleteFaceHandler : CloudMqttMessageHandler<DataOfTel, bool>
    {
        /// <summary>
        /// app服务
        /// </summary>
        private readonly IServiceProvider appServices;

        public DeleteFaceHandler(IServiceProvider appServices)
        {
            this.appServices = appServices;
        }

        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.DeleteFace;
        }

        protected override async Task<bool> HandleAsync(DataOfTel data)
        {
            using var scope = this.appServices.CreateScope();

            var sqlContext = scope.ServiceProvider.GetService<SqlDbContext>();
            var faceService = scope.ServiceProvider.GetService<Application.Houses.FaceService>();

            var houseId = await sqlContext.House
                .Where(item => item.Telephone == data.Tel)
                .Select(item => item.Id)
                .FirstOrDefaultAsync();

            // An unknown phone counts as success, because there is nothing to delete. True goes
            // back instead of an argument error.
            if(houseId == null)
            {
                return true;
            }

            var faceIds = await faceService.FindManyAsync<string>(item => item.HouseId == houseId, item => item.Id);
            // Faces are removed one id at a time through the service rather than in one bulk
            // delete, so whatever DeleteAsync does for a face runs for each id.
            foreach (var faceId in faceIds)
            {
                await faceService.DeleteAsync(faceId);
            }
            return true;
        }
    }
}
