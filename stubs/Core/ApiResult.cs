// Stand-in for the author's utility library "Core": the admin API's result envelope {code, message, data}.
namespace Core
{
    /// <summary>
    /// 接口结果码
    /// </summary>
    public enum Code
    {
        /// <summary>
        /// 成功
        /// </summary>
        NoError = 0,
        None = NoError,
        Ok = NoError,
        /// <summary>
        /// 失败
        /// </summary>
        Fail = 1,
        /// <summary>
        /// 参数错误
        /// </summary>
        ParameterError = 10,
        /// <summary>
        /// 服务错误
        /// </summary>
        ServiceError = 12,
        /// <summary>
        /// 设备离线
        /// </summary>
        DeviceOffline = 20,
    }

    /// <summary>
    /// 接口结果
    /// </summary>
    public class ApiResult
    {
        /// <summary>
        /// 结果码
        /// </summary>
        public Code Code { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string? Message { get; set; }

        /// <summary>
        /// 成功结果
        /// </summary>
        public static ApiResult<T> NoError<T>(T data) => new() { Code = Code.NoError, Data = data };

        /// <summary>
        /// 参数错误结果
        /// </summary>
        public static ApiResult<T> ParameterError<T>(string message) => new() { Code = Code.ParameterError, Message = message };
    }

    /// <summary>
    /// 接口结果
    /// </summary>
    public class ApiResult<T> : ApiResult
    {
        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; } = default!;

        public static implicit operator ApiResult<T>(T value) => NoError(value);
    }

    /// <summary>
    /// 分页数据
    /// </summary>
    public class Page<T>
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public T[] DataArray { get; set; } = Array.Empty<T>();
    }
}
