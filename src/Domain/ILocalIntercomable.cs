namespace Domain
{
    public interface ILocalIntercomable
    {
        /// <summary>
        /// 机器的局域网IP
        /// </summary>
        string LocalIp { get; set; }

        /// <summary>
        /// 是否在线
        /// </summary>
        bool IsOnline { get; set; }

        /// <summary>
        /// 节点局域网络
        /// </summary>
        LocalNetwork LocalNetwork { get; set; }
    }
}
