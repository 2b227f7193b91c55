/*
 * Brings the stored online flag of every known device in line with the MQTT server's current
 * client list. While this scoped service lives, it listens to the singleton state handler and
 * notes ids whose state changed in real time. SyncClientStatesAsync then writes only the remaining
 * ids. A device counts as online exactly when its id is among the connected clients.
 */
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MQTTnet.Server;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 本地客户端状态同步服务
    /// </summary>
    public class LocalMqttClientStateSyncService : ScopedApplicationService
    {
        private readonly MqttServer mqttServer;
        private readonly LocalMqttClientStateHandler clientStateHandler;
        private readonly SqlDbContext db;
        private readonly ILogger<LocalMqttClientStateSyncService> logger;
        /// <summary>
        /// Holds ids reported by ClientStateChanged since this instance was built. Those rows were
        /// already written by the live handler with a fresh timestamp, so the sync pass must not
        /// overwrite them with its older snapshot.
        /// </summary>
        private readonly HashSet<string> activeClientIds = new HashSet<string>();

        /// <summary>
        /// 本地客户端状态同步服务
        /// </summary>
        /// <param name="mqttServer"></param>
        /// <param name="clientStateHandler"></param>
        /// <param name="db"></param>
        /// <param name="logger"></param>
        public LocalMqttClientStateSyncService(MqttServer mqttServer, LocalMqttClientStateHandler clientStateHandler, SqlDbContext db, ILogger<LocalMqttClientStateSyncService> logger)
        {
            this.mqttServer = mqttServer;
            this.clientStateHandler = clientStateHandler;
            this.db = db;
            this.logger = logger;

            // The handler is a singleton and this service is scoped, so the subscription is
            // removed in Dispose.
            clientStateHandler.ClientStateChanged += this.ClientStateHandler_ClientStateChanged;
        }

        private void ClientStateHandler_ClientStateChanged(object? sender, string clientId)
        {
            // The event fires on MQTT server threads while SyncClientStatesAsync may be reading
            // the set, so both sides lock on it.
            lock (this.activeClientIds)
            {
                this.activeClientIds.Add(clientId);
            }
        }

        /// <summary>
        /// 同步客户端状态
        /// </summary>
        /// <returns></returns>
        public async Task SyncClientStatesAsync()
        {
            var clientStatus = await mqttServer.GetClientsAsync();
            var onlineClientIds = clientStatus.Select(item => item.Id).ToArray();

            // Union removes duplicates, so an id that appears in more than one device table is
            // updated once.
            var clientIds = await db.EntranceMachine.Select(item => item.Id) // 门口机
                .Union(db.CallingMachine.Select(item => item.Id))             // 呼叫主机
                .Union(db.IndoorMachine.Select(item => item.Id))              // 室内机
                .Union(db.RoomEntranceMachine.Select(item => item.Id))        // 房间门口机
                .Union(db.MultiChannelAlarm.Select(item => item.Id))          // 多路报警器
                .ToArrayAsync();

            foreach (var clientId in clientIds)
            {
                bool active;
                lock (activeClientIds)
                {
                    active = activeClientIds.Contains(clientId);
                }
                // For example, if "a" connected after the server list was read and raised the
                // event, it is skipped here, keeping its live state.
                if (active == false)
                {
                    var online = onlineClientIds.Contains(clientId);
                    // Bulk writes skip logging and leave lastmodifytime untouched, so the
                    // timestamp keeps reflecting real connect and disconnect events.
                    await clientStateHandler.UpdateMachineStateAsync(db, clientId, online, logging: false, updateTime: false);
                }
            }

            this.logger.LogInformation("同步了设备的在线状态");
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the singleton from holding this disposed instance and its
            // DbContext.
            clientStateHandler.ClientStateChanged -= this.ClientStateHandler_ClientStateChanged;
            base.Dispose(disposing);
        }
    }
}
