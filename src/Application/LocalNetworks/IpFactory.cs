/*
 * Singleton that owns the one IpPool and a semaphore with a single slot, and hands both to every
 * IpManager it creates so they all share the same pool. It also reports the server's own LAN IPv4
 * address, preferring one inside the configured gateway and subnet mask network.
 */
using Application.IpHelpers;
using Core;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Application.LocalNetworks;

/// <summary>
/// Ip工厂
/// 持有唯一的ip池，为每个作用域创建IpManager
/// </summary>
public class IpFactory : ISingletonDependency
{
    private readonly IServiceProvider services;
    private readonly IpPool ipPool;
    private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Ip工厂
    /// </summary>
    /// <param name="services">根服务提供者</param>
    public IpFactory(IServiceProvider services)
    {
        this.services = services;
        // The pool is built once here and reused by every IpManager.
        this.ipPool = new IpPool(services);
    }

    /// <summary>
    /// 创建IpManager，同一时间只有一个IpManager可以使用ip池，释放后下一个才能使用
    /// </summary>
    /// <returns></returns>
    public IpManager CreateIpManager()
    {
        return new IpManager(this.ipPool, this.semaphore);
    }

    /// <summary>
    /// 获取服务器的局域网ip，优先选择在配置网段内的地址
    /// </summary>
    /// <returns></returns>
    public IPAddress? GetServerIPAddress()
    {
        // A scope is created on each call because the singleton cannot hold the scoped
        // SqlDbContext.
        using var scope = this.services.CreateScope();
        var config = scope.ServiceProvider.GetRequiredService<SqlDbContext>().SysConfig.AsNoTracking().FirstOrDefault();
        var gateway = config?.Gateway?.ToIPAddress();
        var subnetMask = config?.SubnetMask?.ToIPAddress();

        // Only IPv4 unicast addresses of interfaces that are up and are not loopback are
        // considered.
        var addresses = NetworkInterface.GetAllNetworkInterfaces()
            .Where(item => item.OperationalStatus == OperationalStatus.Up && item.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(item => item.GetIPProperties().UnicastAddresses)
            .Select(item => item.Address)
            .Where(item => item.AddressFamily == AddressFamily.InterNetwork)
            .ToArray();

        if (gateway != null && subnetMask != null)
        {
            var address = addresses.FirstOrDefault(item => item.IsInNetwork(gateway, subnetMask));
            if (address != null)
            {
                return address;
            }
        }
        // Falls back to the first such address when none is in the configured network or the
        // gateway or mask is not configured; returns null when the machine has no such address.
        return addresses.FirstOrDefault();
    }
}
