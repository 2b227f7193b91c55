/*
 * Answers a cloud request for the machines a resident may use, given the resident's phone. It
 * first resolves the phone to a house id. It then gathers the entrance machines linked to that
 * house through the HouseEntranceMachine table, plus the room entrance machines that share a
 * RoomStructId with the house's rooms. Both sets are returned as one Machine array.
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
    /// 获取机构信息
    /// </summary>
    class GetMachineHandler : CloudMqttMessageHandler<DataOfTel, Machine[]>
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

        /// <summary>
        /// 获取住户可使用的门口机和户门口机
        /// </summary>
        /// <param name="data">住户电话</param>
        /// <returns></returns>
        protected override async Task<Machine[]> HandleAsync(DataOfTel data)
        {
            using var scope = this.appServices.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();

            var houseId = await db.House
                .Where(item => item.Telephone == data.Tel)
                .Select(item => item.Id)
                .FirstOrDefaultAsync();

            // A phone with no house raises ArgumentException, which the base handler turns into an
            // ArgumentException response code carrying this message.
            if (houseId == null)
            {
                throw new ArgumentException(Resx.house_not_exists.Format(data.Tel));
            }

            var entranceMachines = await db.HouseEntranceMachine
                .Where(item => item.HouseId == houseId)
                .Join(db.EntranceMachine, hem => hem.EntranceMachineId, em => em.Id, (hem, em) => new Machine { Id = em.Id, Name = em.Name, IntercomUserId = em.IntercomUserId })
                .ToArrayAsync();

            // This join matches on room structure, not on a machine id: each HouseRoom row pairs
            // with every RoomEntranceMachine in the same structure.
            var roomEntranceMachines = await db.HouseRoom
                .Where(item => item.HouseId == houseId)
                .Join(db.RoomEntranceMachine, hr => hr.RoomStructId, rm => rm.RoomStructId, (hr, rm) => new Machine { Id = rm.Id, Name = rm.Name, IntercomUserId = rm.IntercomUserId })
                .ToArrayAsync();

            // Entrance machines come first, then room machines, and nothing is de-duplicated; 2
            // linked entrance machines and 1 matching room machine give 3 items.
            return entranceMachines.Concat(roomEntranceMachines).ToArray();
        }
    }
}
