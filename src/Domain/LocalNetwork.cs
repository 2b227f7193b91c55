namespace Domain
{
    /// <summary>
    /// 本地网络
    /// </summary>
    public class LocalNetwork
    {
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string? SubnetMask { get; set; }
        /// <summary>
        /// 网关
        /// </summary>
        public string? Gateway { get; set; }
        /// <summary>
        /// Dns服务器列表
        /// <para>多个dns用,隔开</para>
        /// </summary>
        public string? Dns { get; set; }
    }
}
