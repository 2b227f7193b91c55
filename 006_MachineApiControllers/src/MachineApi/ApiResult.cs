using System.ComponentModel.DataAnnotations;

namespace MachineApi
{
    /// <summary>
    /// 错误码
    /// </summary>
    public enum Code
    {
        NoError = 0,
        [Display(Name = "未登录操作")]
        NoLogined = 2,
        [Display(Name = "请求的参数不正确")]
        ParameterError = 10,
        [Display(Name = "等待已经超过预设的时间")]
        TimoutError = 11,
        [Display(Name = "服务器内部处理异常")]
        ServiceError = 12,
        [Display(Name = "因某种原因而受到限制请求")]
        LimitedRequest = 13

    }

    public interface IApiResult
    {
        /// <summary>
        /// 状态码，0：无错误
        /// </summary>
        Code Code { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        string Msg { get; set; }
        object Data { get; set; }
    }
}
