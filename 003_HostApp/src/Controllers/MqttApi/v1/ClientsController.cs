using HostApp.Services;
using Application.LocalMqtts;
using Core;
using Microsoft.AspNetCore.Mvc;
using MQTTnet.Authentication;
using MQTTnet.Server;
using System.Threading.Tasks;
using System;
using MQTTnet.Server.Status;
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
        public async Task<ApiResult<IMqttClientStatus[]>> GetClientStatusAsync([FromServices] IMqttServer mqttServer)
        {
            return (await mqttServer.GetClientStatusAsync()).ToArray();
        }
        /// <summary>
        /// 获取指定clientid的Mqtt客户端状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("{clientId}/ClientStatus")]
        public async Task<ApiResult<IMqttClientStatus>> GetClientStatusAsync([FromServices] IMqttServer mqttServer, string clientId)
        {
            var result = (await mqttServer.GetClientStatusAsync())
                .Where(item => item.ClientId.EqualsIgnoreCase(clientId))
                .FirstOrDefault();

            return ApiResult.NoError(result);
        }


        /// <summary>
        /// 获取Mqtt客户端会话状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("SessionStatus")]
        public async Task<ApiResult<IMqttSessionStatus[]>> GetSessionStatusAsync([FromServices] IMqttServer mqttServer)
        {
            return (await mqttServer.GetSessionStatusAsync()).ToArray();
        }
        /// <summary>
        /// 获取指定clientid的Mqtt客户端会话状态
        /// </summary>
        /// <returns></returns>
        [HttpGet("{clientId}/SessionStatus")]
        public async Task<ApiResult<IMqttSessionStatus>> GetSessionStatusAsync([FromServices] IMqttServer mqttServer, string clientId)
        {
            var result = (await mqttServer.GetSessionStatusAsync())
                .Where(item => item.ClientId.EqualsIgnoreCase(clientId))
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
            return provider.GetSubscriptions().Where(item => item.ClientId.EqualsIgnoreCase(clientId)).FirstOrDefault();
        }
    }
}
