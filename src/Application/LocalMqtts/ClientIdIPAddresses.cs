namespace Application.LocalMqtts
{
    /// <summary>
    /// 客户端Id的ip地址
    /// </summary>
    public record ClientIdIPAddresses
    {
        /// <summary>
        /// 客户端Id
        /// </summary>
        public string ClientId { get; init; }

        /// <summary>
        /// ip地址
        /// </summary>
        public string[] IPAdddresses { get; init; }
    }
}
