/*
 * Answers two GET actions under broadcastApi, routed by method name, with fixed replies: a
 * constant marker string and a default-constructed BroadcastReply.
 */
using Core;
using Application;
using Microsoft.AspNetCore.Mvc;
using Domain.Dtos;
using Domain.Enums;

namespace HostApp.Controllers.BroadcastApi.v1
{
    /// <summary>
    /// 广播协议
    /// </summary>
    [Route("broadcastApi/[action]")]
    public class BroadcastController : ControllerBase
    {
        /// <summary>
        /// 获取服务器IP地址
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string GetServerIPAddress(string markString = "GET_SERVER_IPADDRESS")
        {
            // The same literal is returned for any markString value.
            return "THIS_IS_FROM_SERVER";
        }

        /// <summary>
        /// 获取服务器网络信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public BroadcastReply GetServerNetwork(string markString = "SERVER_NETWORK")
        {
            return new BroadcastReply();
        }
    }
}
