using System.ComponentModel.DataAnnotations;

namespace Application.IpHelpers
{
    /// <summary>
    /// IP地址与物理地址
    /// </summary>
    /// <param name="IPAddress"></param>
    /// <param name="MacAddress"></param>
    public record IpNet([Required] string IPAddress, [Required] string MacAddress);
}
