/*
 * Switches the community between local operation and a third-party cloud. Enabling fetches the
 * community from the cloud API, points the cloud MQTT service at its Id, and stores it in the
 * system configuration. It then calls UseRemoteIntercomAsync with false for intercom-enabled
 * entrance and room entrance machines and for houses with a telephone. After committing, it sends
 * a reboot to those entrance machines and starts the HttpMouse service. Disabling clears the
 * stored community, resets the cloud MQTT community Id and disables that service.
 */
using Application.CloudMqtts;
using Application.EntranceMachines;
using Application.Houses;
using Application.HttpMouses;
using Application.LocalMqtts;
using Application.RoomEntranceMachines;
using Application.SysConfigs;
using Core;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Application.ThirdClouds
{
    /// <summary>
    /// 第三方对接服务
    /// </summary>
    public class ThirdCloudService : ScopedApplicationService
    {
        private readonly SysConfigService configService;
        private readonly IThirdCloudApi thirdCloudApi;
        private readonly CloudMqttService cloudMqttService;
        private readonly HttpMouseService httpMouseService;
        private readonly EntranceMachineService machineService;
        private readonly RoomEntranceMachineService roomEntranceMachineService;
        private readonly HouseService houseService;
        private readonly LocalMqttService mqttService;
        private readonly SqlDbContext db;

        public ThirdCloudService(
            SysConfigService configService,
            IThirdCloudApi thirdCloudApi,
            CloudMqttService cloudMqttService,
            HttpMouseService httpMouseService,
            EntranceMachineService machineService,
            RoomEntranceMachineService roomEntranceMachineService,
            HouseService houseService,
            LocalMqttService mqttService,
            SqlDbContext db)
        {
            this.configService = configService;
            this.thirdCloudApi = thirdCloudApi;
            this.cloudMqttService = cloudMqttService;
            this.httpMouseService = httpMouseService;
            this.machineService = machineService;
            this.roomEntranceMachineService = roomEntranceMachineService;
            this.houseService = houseService;
            this.mqttService = mqttService;
            this.db = db;
        }

        /// <summary>
        /// 调用第三方接口获取社区
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ThirdCloudCommunity> GetCommunityAsync(string id)
        {
            var res = await this.thirdCloudApi.GetCommunityAsync(id);
            // A non-Ok code or missing data becomes an ArgumentException with the API's message,
            // or a default message when the API sends none.
            if (res.Code != Code.Ok || res.Data == null)
            {
                throw new ArgumentException(res.Message ?? Resx.invalid_thirdcloud_coid);
            }

            return res.Data;
        }

        /// <summary>
        /// 启用第三方对接
        /// 1.修改数据库
        /// 2.关闭其它的第三方对接
        /// 3.所有入户机下发群呼
        /// 4.断开与Iot客户端的连接，让它重新来连
        /// </summary>
        /// <param name="id">社区Id</param>
        /// <returns></returns>
        public async Task EnableCommunityIdAsync(string id)
        {
            // Writes made through db before CommitAsync belong to this transaction. If an
            // exception leaves the using scope first, disposing the uncommitted transaction rolls
            // those writes back.
            using var tran = await db.Database.BeginTransactionAsync();

            var co = await GetCommunityAsync(id);
            // The remote API call and the cloud MQTT switch are not database writes, so the
            // transaction does not undo them.
            await cloudMqttService.UseCommunityIdAsync(id);
            await configService.UpdateAsync(co);

            // These entrance machine rows are loaded once and reused after the commit to address
            // the reboot messages.
            var machines = await db.EntranceMachine.Where(item => item.UseIntercom)
                .ToArrayAsync();
            foreach (var item in machines)
            {
                await machineService.UseRemoteIntercomAsync(item, false);
            }

            var rmachines = await db.RoomEntranceMachine.Where(item => item.UseIntercom)
                .ToArrayAsync();
            foreach (var item in rmachines)
            {
                await roomEntranceMachineService.UseRemoteIntercomAsync(item, false);
            }

            // Only houses with a non-null Telephone are passed on.
            var houses = await this.db.House.Where(item => item.Telephone != null).ToArrayAsync();
            foreach (var item in houses)
            {
                await houseService.UseRemoteIntercomAsync(item, false);
            }

            await db.SaveChangesAsync();
            await tran.CommitAsync();

            // Reboot messages go out only after the commit succeeds. Only entrance machines get
            // one; room entrance machines and houses do not.
            foreach (var item in machines)
            {
                var msg = new LocalMqttMessage
                {
                    Type = LocalMessageType.Reboot
                };
                await mqttService.PushAsync(msg, item.Id);
            }
            // EnableAsync runs with CancellationToken.None, and its task is not awaited, so this
            // method returns without waiting for it.
            httpMouseService.EnableAsync(CancellationToken.None);
        }

        /// <summary>
        /// 禁用第三方对接
        /// </summary>
        /// <returns></returns>
        public async Task DisableCommunityIdAsync()
        {
            // Passing null makes SysConfigService set UseRemoteIntercom to false and clear the
            // remote community fields. The cloud MQTT community Id is then reset to its default.
            await configService.UpdateAsync((ThirdCloudCommunity)null!);
            await this.cloudMqttService.UseCommunityIdAsync(default!);
            this.httpMouseService.Disable();
        }
    }
}
