/*
 * Serves one GET at thirdCloudApi/Communities/{id} that builds a ThirdCloudCommunity in memory. It
 * echoes the requested id, fills the other fields with fixed literal values, and runs
 * synchronously without any lookup.
 */
using Core;
using Microsoft.AspNetCore.Mvc;
using Application.ThirdClouds;

namespace HostApp.Controllers.ThirdCloudApi.v1
{
    /// <summary>
    /// 第三方云节点的小区数据访问接口
    /// </summary>
    [Route("thirdCloudApi/[controller]")]
    public class CommunitiesController : ControllerBase
    {
        /// <summary>
        /// 获取指定的第三方云节点小区
        /// </summary>
        /// <returns></returns>
        [HttpGet("{id}")]
        public ApiResult<ThirdCloudCommunity> GetCommunityAsync(string id)
        {
            return (new ThirdCloudCommunity
            {
                Id = id,
                IntercomUserIdFormat = "prefix_{0}_suffix",
                IotAuthorization = "Basic xxxx",
                Name = "xx小区",
            });
        }
    }
}
