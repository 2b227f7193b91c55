/*
 * Defines the result shape that device APIs return. Code is an error-code enum with display names,
 * IApiResult is an untyped view used when the data type is not known, and ApiResult<T> implements
 * it. Filters and the invalid-model handler fill Code and Msg through the interface, while actions
 * simply return values that the implicit operator wraps.
 */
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

    /// <summary>
    /// 设备接口结果
    /// </summary>
    public class ApiResult<T> : IApiResult
    {
        /// <summary>
        /// 状态码，0：无错误
        /// </summary>
        public Code Code { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Msg { get; set; } = string.Empty;

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; } = default!;

        /// <summary>
        /// This explicit implementation lets code that holds only IApiResult get and set Data. The
        /// setter casts to T, so a value of another type throws InvalidCastException, and so does
        /// null when T is a value type.
        /// </summary>
        object IApiResult.Data
        {
            get => this.Data!;
            set => this.Data = (T)value;
        }

        /// <summary>
        /// Lets an action return a plain T, for example a string ID, which becomes Code 0 with an
        /// empty Msg and the ID as Data.
        /// </summary>
        public static implicit operator ApiResult<T>(T value) => new() { Code = Code.NoError, Data = value };
    }
}
