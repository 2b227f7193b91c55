using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.Iots
{
    /// <summary>
    /// 物联网对讲平台接口
    /// </summary>
    [IotAuth]
    [IotReturn]
    public interface IIotApi
    {
        /// <summary>
        /// 创建对讲账号
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns></returns>
        [HttpPost("api/accounts/{userId}")]
        ITask<IotResult<IntercomAccount>> CreateAccountAsync(string userId);
    }
}
