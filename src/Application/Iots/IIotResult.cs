namespace Application.Iots
{
    /// <summary>
    /// 物联网接口的结果
    /// </summary>
    public interface IIotResult
    {
        /// <summary>
        /// 提示信息
        /// </summary>
        string Msg { get; }

        /// <summary>
        /// 错误码，0为成功
        /// </summary>
        ErrorCode Code { get; }
    }
}
