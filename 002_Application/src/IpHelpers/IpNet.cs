namespace Application.IpHelpers
{
    /// <summary>
    /// IP地址与物理地址
    /// </summary>
    /// <param name="IPAddress"></param>
    /// <param name="MacAddress"></param>
    public record IpNet(string IPAddress, string MacAddress);
}
