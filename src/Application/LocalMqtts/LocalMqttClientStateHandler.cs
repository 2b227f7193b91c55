/*
 * Keeps the online flag of device rows in the database in step with MQTT connect and disconnect
 * events. The connect and disconnect handlers both lead into HandleMqttClientAsync, which first
 * raises ClientStateChanged and then writes the new state in its own service scope.
 * UpdateMachineStateAsync finds which device table holds the client id and issues a raw UPDATE
 * against it. The sync service reuses it for bulk passes. The id-to-type lookup goes through
 * IMemoryCache, so each client id queries the five device tables only on its first miss.
 */
using Core;
using Domain;
using Domain.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MQTTnet.Server;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 本地mqtt的客户端状态
    /// </summary>
    public class LocalMqttClientStateHandler : ISingletonDependency
    {
        private readonly IServiceProvider services;
        private readonly ILogger<LocalMqttClientStateHandler> logger;
        private readonly IMemoryCache memoryCache;

        /// <summary>
        /// 设备状态变化事件
        /// </summary>
        public event EventHandler<string>? ClientStateChanged;

        /// <summary>
        /// 本地mqtt的客户端状态
        /// </summary>
        /// <param name="services"></param>
        /// <param name="logger"></param>
        /// <param name="memoryCache"></param>
        public LocalMqttClientStateHandler(IServiceProvider services, ILogger<LocalMqttClientStateHandler> logger, IMemoryCache memoryCache)
        {
            this.services = services;
            this.logger = logger;
            this.memoryCache = memoryCache;
        }

        /// <summary>
        /// 处理客户端已链接事件
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        public Task HandleClientConnectedAsync(ClientConnectedEventArgs eventArgs)
        {
            return HandleMqttClientAsync(eventArgs.ClientId, true);
        }

        /// <summary>
        /// 处理客户端已断开事件
        /// </summary>
        /// <param name="eventArgs"></param>
        public async Task HandleClientDisconnectedAsync(ClientDisconnectedEventArgs eventArgs)
        {
            // A client that reconnects with the same id can still be listed by the server when the
            // old connection's disconnect arrives, so the row is marked offline only when no
            // client with that id remains.
            var clients = await services.GetRequiredService<MqttServer>().GetClientsAsync();
            if (clients.Any(item => item.Id == eventArgs.ClientId) == false)
            {
                await HandleMqttClientAsync(eventArgs.ClientId, false);
            }
        }

        /// <summary>
        /// 处理指定的客户端状态变化
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="isOnline"></param>
        /// <returns></returns>
        private async Task HandleMqttClientAsync(string clientId, bool isOnline)
        {
            // The event is raised before the database write, so subscribers learn of the change
            // even if the update below throws.
            ClientStateChanged?.Invoke(this, clientId);

            try
            {
                // A new scope gives this call its own SqlDbContext, which is disposed when the
                // method returns, instead of one shared across events.
                using var scope = services.CreateScope();
                var db = scope.ServiceProvider.GetService<SqlDbContext>()!;
                await this.UpdateMachineStateAsync(db, clientId, isOnline, logging: true, updateTime: true);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a database error never reaches the MQTT
                // server's event handler.
                this.logger.LogError(ex, "更新设备在线状态异常");
            }
        }

        /// <summary>
        /// 更新设备状态
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clientId"></param>
        /// <param name="isOnline"></param>
        /// <param name="logging"></param>
        /// <param name="updateTime"></param>
        /// <returns></returns>
        public async Task UpdateMachineStateAsync(SqlDbContext db, string clientId, bool isOnline, bool logging = true, bool updateTime = true)
        {
            if (logging == true)
            {
                this.logger.LogInformation($"{clientId}在线状态变化为{isOnline}");
            }

            // The table is resolved in three steps: client id to MachineType (cached), then to the
            // CLR entity type via MachineTypeAttribute, then to the table name from the EF model.
            var machineType = await GetMachineTypeAsync(clientId);
            var clrType = machineType.GetAttribute<MachineTypeAttribute>().Type;
            var tableName = db.Model.FindRuntimeEntityType(clrType)?.GetTableName();
            // An entity type not found in the model leaves the update silently skipped.
            if (tableName == null)
            {
                return;
            }

            if (updateTime == true)
            {
                // The doubled braces become {0}, {1} and {2} placeholders, which
                // ExecuteSqlRawAsync fills from the trailing arguments. Only the table name is
                // spliced into the text. For a table T this runs "UPDATE T SET isonline =
                // {0},lastmodifytime = {1} WHERE id = {2}".
                await db.Database.ExecuteSqlRawAsync($"UPDATE {tableName} SET isonline = {{0}},lastmodifytime = {{1}} WHERE id = {{2}}", isOnline, DateTime.Now, clientId);
            }
            else
            {
                await db.Database.ExecuteSqlRawAsync($"UPDATE {tableName} SET isonline = {{0}} WHERE id = {{1}}", isOnline, clientId);
            }
        }

        private Task<MachineType> GetMachineTypeAsync(string clientId)
        {
            // The factory returns the first MachineType from the union of five per-table queries.
            // If no table has the id, FirstOrDefaultAsync yields the default MachineType value,
            // and that value is cached like any other.
            return this.memoryCache.GetOrCreateAsync(clientId, async (e) =>
            {
#nullable disable
                using var scope = services.CreateScope();
                var db = scope.ServiceProvider.GetService<SqlDbContext>();
                var entranceType = db.EntranceMachine.Where(item => item.Id == clientId).Select(em => MachineType.EM);
                var callingType = db.CallingMachine.Where(item => item.Id == clientId).Select(cm => MachineType.CM);
                var indoorType = db.IndoorMachine.Where(item => item.Id == clientId).Select(im => MachineType.IM);
                var roomType = db.RoomEntranceMachine.Where(item => item.Id == clientId).Select(rm => MachineType.RM);
                var alarmType = db.MultiChannelAlarm.Where(item => item.Id == clientId).Select(ma => MachineType.MA);
                return await entranceType.Union(callingType).Union(indoorType).Union(roomType).Union(alarmType).FirstOrDefaultAsync();
#nullable enable
            });
        }
    }
}
