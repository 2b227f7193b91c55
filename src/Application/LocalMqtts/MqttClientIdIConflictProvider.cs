/*
 * Records which IP addresses have connected under each MQTT client id and reports ids seen from
 * more than one address. The connection validator adds a (ClientId, address) pair for IP endpoints
 * and accepts the connection. GetConflictRecords groups the pairs under the same lock.
 */
using Core;
using MQTTnet.Server;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Application.LocalMqtts
{
    /// <summary>
    /// mqtt客户端id冲突提供者
    /// </summary>
    public class MqttClientIdIConflictProvider : ISingletonDependency
    {
        private readonly object root = new();
        /// <summary>
        /// Record equality makes a repeat of the same id and address a no-op. Ports are not stored,
        /// so reconnecting from a new port on the same host is not a conflict.
        /// </summary>
        private readonly HashSet<ClientIdIPAddress> hashSet = new();

        /// <summary>
        /// 获取ClientId冲突的记录
        /// </summary>
        /// <returns></returns>
        public ClientIdIPAddresses[] GetConflictRecords()
        {
            lock (root)
            {
                // For example, id "a" seen from two addresses and id "b" from one yields only "a"
                // with two entries. Ids with the most addresses come first.
                return this.hashSet
                    .GroupBy(item => item.ClientId)
                    .Select(item => new ClientIdIPAddresses
                    {
                        ClientId = item.Key,
                        IPAdddresses = item.Select(i => i.IPAddress.ToString()).ToArray()
                    })
                    .Where(item => item.IPAdddresses.Length > 1)
                    .OrderByDescending(item => item.IPAdddresses.Length)
                    .ToArray();
            }
        }

        public Task ValidateConnectionAsync(ValidatingConnectionEventArgs context)
        {
            if (context.RemoteEndPoint is IPEndPoint ipEndPoint)
            {
                lock (root)
                {
                    this.hashSet.Add(new ClientIdIPAddress(context.ClientId, ipEndPoint.Address));
                }
            }

            // Every connection is accepted here, whether or not its id is already recorded from
            // another address.
            context.ReasonCode = MQTTnet.Protocol.MqttConnectReasonCode.Success;
            return Task.CompletedTask;
        }

        private record ClientIdIPAddress(string ClientId, IPAddress IPAddress);
    }
}
