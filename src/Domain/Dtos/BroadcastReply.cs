/*
 * Reply to a broadcast, pairing an action and client IP with the server's IP, subnet mask, gateway
 * and DNS, all as strings.
 */
namespace Domain.Dtos
{
    /// <summary>
    /// 广播回复内容
    /// </summary>
    public class BroadcastReply
    {
        public string Action { get; set; }

        public string ClientIp { get; set; }

        public string ServerIp { get; set; }

        public string ServerSubnetMask { get; set; }

        public string ServerGateway { get; set; }

        public string ServerDNS { get; set; }
    }
}
