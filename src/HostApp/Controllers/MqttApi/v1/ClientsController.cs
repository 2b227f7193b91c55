/*
 * Exposes MQTT broker diagnostics under mqttApi: client-id conflict records, connected-client
 * status, session status and subscriptions. Status, sessions and subscriptions each have a list
 * form and a per-client form, told apart by a {clientId} route segment. Client and session data
 * come straight from the injected MQTTnet MqttServer, while conflicts and subscriptions come from
 * providers injected per request. Each per-client form fetches the full list and filters it in
 * memory.
 */
using Application.LocalMqtts;
using Core;
using Microsoft.AspNetCore.Mvc;
using MQTTnet.Server;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace HostApp.Controllers.MqttApi.v1
{

    /// <summary>
    /// Mqtt客户端
    /// </summary>
    [Route("mqttApi")]
    public class ClientsController : ControllerBase
    {
        /// <summary>
        /// 获取Mqtt ClientId冲突记录
        /// </summary>
        /// <returns></returns>
        [HttpGet("ConflictRecords")]
        public ApiResult<ClientIdIPAddresses[]> GetClientIdConflictRecords([FromServices] MqttClientIdIConflictProvider provider)
        {
            return provider.GetConflictRecords();
        }

        /// <summary>
        /// 获取Mqtt客户端状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("ClientStatus")]
        public async Task<ApiResult<MqttClientStatus[]>> GetClientStatusAsync([FromServices] MqttServer mqttServer)
        {
            // The list from GetClientsAsync is copied into an array for the response.
            return (await mqttServer.GetClientsAsync()).ToArray();
        }
        /// <summary>
        /// 获取指定clientid的Mqtt客户端状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("{clientId}/ClientStatus")]
        public async Task<ApiResult<MqttClientStatus>> GetClientStatusAsync([FromServices] MqttServer mqttServer, string clientId)
        {
            // Ids are compared with EqualsIgnoreCase, and FirstOrDefault gives null when no client
            // matches; that null is still handed to ApiResult.NoError.
            var result = (await mqttServer.GetClientsAsync())
                .Where(item => item.Id.EqualsIgnoreCase(clientId))
                .FirstOrDefault();

            return ApiResult.NoError(result);
        }


        /// <summary>
        /// 获取Mqtt客户端会话状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("SessionStatus")]
        public async Task<ApiResult<MqttSessionStatus[]>> GetSessionStatusAsync([FromServices] MqttServer mqttServer)
        {
            return (await mqttServer.GetSessionsAsync()).ToArray();
        }
        /// <summary>
        /// 获取指定clientid的Mqtt客户端会话状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("{clientId}/SessionStatus")]
        public async Task<ApiResult<MqttSessionStatus>> GetSessionStatusAsync([FromServices] MqttServer mqttServer, string clientId)
        {
            // Same matching as the client status lookup, applied to the sessions from
            // GetSessionsAsync.
            var result = (await mqttServer.GetSessionsAsync())
                .Where(item => item.Id.EqualsIgnoreCase(clientId))
                .FirstOrDefault();

            return ApiResult.NoError(result);
        }

        /// <summary>
        /// 获取Mqtt客户端订阅主题
        /// </summary>
        /// <returns></returns>
        [HttpGet("Subscriptions")]
        public ApiResult<MqttSubscription[]> GetSubscriptions([FromServices] MqttSubscriptionProvider provider)
        {
            return provider.GetSubscriptions().ToArray();
        }
        /// <summary>
        /// 获取指定clientid的Mqtt客户端订阅主题
        /// </summary>
        /// <returns></returns>
        [HttpGet("{clientId}/Subscriptions")]
        public ApiResult<MqttSubscription> GetSubscriptions([FromServices] MqttSubscriptionProvider provider, string clientId)
        {
            // Returns the first subscription whose ClientId matches, or null, while the list route
            // above returns every subscription.
            return provider.GetSubscriptions().Where(item => item.ClientId.EqualsIgnoreCase(clientId)).FirstOrDefault();
        }
    }
}
