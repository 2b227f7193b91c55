/*
 * In-memory allocator of device LAN addresses. On first use, or on an explicit Reload, it reads
 * the first SysConfig row for the start IP, gateway, mask and skip ranges. It also collects every
 * LocalIp stored for entrance, calling, indoor, room entrance and multi-channel alarm devices.
 * Allocate walks forward from Position, or from the start IP, and hands out the first free address
 * still inside the network, recording it as used. AddManual and Return keep the used set in step
 * with addresses set or released elsewhere, and nothing here writes back to the database.
 */
using Application.IpHelpers;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Application.LocalNetworks;

/// <summary>
/// Ip池
/// 跳过配置的跳过范围、网关、x.x.x.0和x.x.x.255，以及设备表里已使用的ip
/// </summary>
sealed class IpPool : IIpManager
{
    private readonly IServiceProvider services;
    /// <summary>
    /// Holds the addresses used by stored devices plus those handed out or registered since the
    /// last Reload.
    /// </summary>
    private readonly HashSet<IPAddress> usedIPs = new HashSet<IPAddress>();
    private SkipIPRanges skipIPRanges = new SkipIPRanges(null);
    private IPAddress? startIP;
    private IPAddress? gateway;
    private IPAddress? subnetMask;
    private bool loaded;

    /// <summary>
    /// 最后分配的ip位置
    /// </summary>
    public IPAddress? Position { get; set; }

    /// <summary>
    /// Ip池
    /// </summary>
    /// <param name="services">用于读取数据库</param>
    public IpPool(IServiceProvider services)
    {
        this.services = services;
    }

    /// <summary>
    /// 重新加载配置和已使用的ip
    /// </summary>
    public void Reload()
    {
        using var scope = this.services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
        var config = db.SysConfig.AsNoTracking().FirstOrDefault();
        // The five selects are concatenated into one query; null or unparsable values are skipped
        // below, and the HashSet removes duplicates.
        var localIps = db.EntranceMachine.Select(item => item.LocalIp)
            .Concat(db.CallingMachine.Select(item => item.LocalIp))
            .Concat(db.IndoorMachine.Select(item => item.LocalIp))
            .Concat(db.RoomEntranceMachine.Select(item => item.LocalIp))
            .Concat(db.MultiChannelAlarm.Select(item => item.LocalIp))
            .ToArray();

        this.startIP = config?.StartIP?.ToIPAddress();
        this.gateway = config?.Gateway?.ToIPAddress();
        this.subnetMask = config?.SubnetMask?.ToIPAddress();
        this.skipIPRanges = new SkipIPRanges(config?.SkipIPRanges);

        this.usedIPs.Clear();
        foreach (var ip in localIps)
        {
            if (ip != null && IPAddress.TryParse(ip, out var address))
            {
                this.usedIPs.Add(address);
            }
        }
        // Resetting Position makes the next Allocate start again from the start IP, so gaps left
        // by returned addresses are reused.
        this.Position = null;
        this.loaded = true;
    }

    /// <summary>
    /// 分配ip
    /// </summary>
    /// <returns></returns>
    public IPAddress Allocate()
    {
        this.EnsureLoaded();
        if (this.startIP == null || this.gateway == null || this.subnetMask == null)
        {
            throw new ArgumentException("请先配置有效的起始IP、网关和子网掩码");
        }

        // The start IP itself is a candidate; after that, the search resumes after the last
        // address handed out.
        var ip = this.Position == null ? this.startIP : this.Position.Next(false);
        // The loop ends once the address leaves the gateway/mask network, and the exception below
        // is then thrown.
        while (ip.IsInNetwork(this.gateway, this.subnetMask))
        {
            if (this.IsAvailable(ip))
            {
                this.usedIPs.Add(ip);
                this.Position = ip;
                return ip;
            }
            ip = ip.Next(false);
        }
        throw new ArgumentException("网段内已没有可分配的IP");
    }

    /// <summary>
    /// 是否可分配
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    private bool IsAvailable(IPAddress ip)
    {
        var last = ip.GetAddressBytes().Last();
        return last != 0 && last != 255
            && ip.Equals(this.gateway) == false
            && this.skipIPRanges.Contains(ip) == false
            && this.usedIPs.Contains(ip) == false;
    }

    /// <summary>
    /// 登记手动指定的ip
    /// </summary>
    /// <param name="ipAddress"></param>
    public void AddManual(IPAddress ipAddress)
    {
        this.EnsureLoaded();
        // There is no network check here; any address is marked used.
        this.usedIPs.Add(ipAddress);
    }

    /// <summary>
    /// 返还ip
    /// </summary>
    /// <param name="ipAddress"></param>
    public void Return(IPAddress ipAddress)
    {
        this.EnsureLoaded();
        this.usedIPs.Remove(ipAddress);
    }

    /// <summary>
    /// Lets Allocate, AddManual and Return work without a prior call to Reload.
    /// </summary>
    private void EnsureLoaded()
    {
        if (this.loaded == false)
        {
            this.Reload();
        }
    }
}
