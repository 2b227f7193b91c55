namespace Application.LocalNetworks;

/// <summary>
/// Ip管理器
/// 从系统配置的起始IP开始，在网关和子网掩码的网段内为设备分配IP
/// </summary>
public interface IIpManager
{
    /// <summary>
    /// 最后分配的ip位置，null则从起始IP开始分配
    /// </summary>
    IPAddress? Position { get; set; }

    /// <summary>
    /// 重新加载配置和已使用的ip
    /// </summary>
    void Reload();

    /// <summary>
    /// 分配ip
    /// </summary>
    /// <returns></returns>
    IPAddress Allocate();

    /// <summary>
    /// 登记手动指定的ip
    /// </summary>
    /// <param name="ipAddress"></param>
    void AddManual(IPAddress ipAddress);

    /// <summary>
    /// 返还ip
    /// </summary>
    /// <param name="ipAddress"></param>
    void Return(IPAddress ipAddress);
}
