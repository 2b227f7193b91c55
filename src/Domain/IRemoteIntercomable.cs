namespace Domain
{
    /// <summary>
    /// 平台维护对讲设备用户
    /// </summary>
    public interface IRemoteIntercomable
    {

        /// <summary>
        /// 用户id （自行生成）
        /// </summary>
        string IntercomUserId { get; set; }

        /// <summary>
        /// 对讲登录token（主机生成）
        /// </summary>
        string IntercomLoginToken { get; set; }
    }
}
