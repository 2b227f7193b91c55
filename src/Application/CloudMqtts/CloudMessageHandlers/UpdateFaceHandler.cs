/*
 * Handles a cloud face update for a resident identified by phone. It resolves the house, then
 * either adds a new face from the Base64 data or replaces the data of the house's existing face.
 * The work runs inside a fresh service scope for each message.
 */
using Application.Houses;
using CloudModel;
using CloudModel.Datas;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    /// <summary>
    /// 处理人脸更新
    /// </summary>
    class UpdateFaceHandler : CloudMqttMessageHandler<DataOfFace, bool>
    {
        /// <summary>
        /// app服务
        /// </summary>
        private readonly IServiceProvider appServices;

        public UpdateFaceHandler(IServiceProvider appServices)
        {
            this.appServices = appServices;
        }

        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.UpdateFace;
        }

        protected override async Task<bool> HandleAsync(DataOfFace data)
        {
            using var scope = this.appServices.CreateScope();
            var sqlContext = scope.ServiceProvider.GetService<SqlDbContext>();
            var faceService = scope.ServiceProvider.GetService<Application.Houses.FaceService>();

            var houseId = await sqlContext.House
                .Where(item => item.Telephone == data.Tel)
                .Select(item => item.Id)
                .FirstOrDefaultAsync();

            // Unlike the delete handler, an unknown phone here is an error and is reported back as
            // an ArgumentException response.
            if (houseId == null)
            {
                throw new ArgumentException(Resx.house_not_exists.Format(data.Tel));
            }

            // Only one face is fetched per house. The add path returns true without checking any
            // result, while the update path passes the service's own result back.
            var face = await faceService.FindAsync(item=>item.HouseId == houseId);
            if(face == null)
            {
                await faceService.AddAsync(houseId, new FaceInput
                {
                    Data = data.FaceBase64
                });
                return true;
            }

            // The existing ExpiredData is passed through unchanged, so only the image data
            // changes.
            return await faceService.UpdateAsync(face.Id, face.ExpiredData, data: data.FaceBase64);
        }
    }
}
