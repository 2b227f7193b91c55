using Core;
using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.ThirdClouds
{
    /// <summary>
    /// 第三方云接口
    /// 请求地址为配置的CommunityValidateUri，其中的{id}替换为小区id，没有{id}时以查询参数传递
    /// </summary>
    [ThirdCloudOption]
    [JsonReturn]
    public interface IThirdCloudApi
    {
        /// <summary>
        /// 获取小区
        /// </summary>
        /// <param name="id">小区id</param>
        /// <returns></returns>
        [HttpGet]
        ITask<ApiResult<ThirdCloudCommunity>> GetCommunityAsync(string id);
    }
}
