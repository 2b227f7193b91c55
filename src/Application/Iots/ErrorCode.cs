namespace Application.Iots
{
    /// <summary>
    /// 物联网接口的错误码
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
    }
}
