using Domain.Enums;

namespace Application.LocalNetworks;

/// <summary>
/// ip与mac地址，以及使用该ip的设备
/// </summary>
public class IpMac
{
    /// <summary>
    /// ip地址
    /// </summary>
    public string IPAddress { get; set; } = default!;

    /// <summary>
    /// mac地址
    /// </summary>
    public string MacAddress { get; set; } = default!;

    /// <summary>
    /// 设备类型
    /// </summary>
    public MachineType? MachineType { get; set; }

    /// <summary>
    /// 设备所在位置
    /// </summary>
    public string? Position { get; set; }
}
