using Application.LocalNetworks;
using Application.SysConfigs;
using Domain;
using Domain.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Application.Tests;

/// <summary>
/// The device IP pool behind IpManager (A12-A16, A2).
/// </summary>
public sealed class IpPoolTests : IDisposable
{
    private readonly AppServices app = new();

    public IpPoolTests()
    {
        using var scope = this.app.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
        db.SysConfig.Add(new SysConfig
        {
            Id = "config",
            Name = "小区",
            Address = "地址",
            Tel = "000",
            Gateway = "192.168.1.1",
            SubnetMask = "255.255.255.0",
            StartIP = "192.168.1.1",
            SkipIPRanges = "192.168.1.3-192.168.1.4",
        });
        db.IndoorMachine.Add(new IndoorMachine { Id = "im", RoomStructId = "RS0", LocalIp = "192.168.1.2" });
        db.SaveChanges();
    }

    private Task<string[]> AllocateAsync(int count, bool save, Action<IpManager>? before = null)
    {
        return this.app.InScopeAsync(sp =>
        {
            var ipManager = sp.GetRequiredService<IpManager>();
            before?.Invoke(ipManager);
            var ips = Enumerable.Range(0, count).Select(_ => ipManager.Allocate()).ToArray();
            if (save)
            {
                ipManager.SaveChanges();
            }
            return Task.FromResult(ips);
        });
    }

    [Fact]
    public async Task Allocate_SkipsGatewaySkipRangesUsedAndManualAddresses()
    {
        var ips = await this.AllocateAsync(2, save: true, ipManager => ipManager.AddManual("192.168.1.6"));

        Assert.Equal(new[] { "192.168.1.5", "192.168.1.7" }, ips);
        Assert.Equal(new[] { "192.168.1.8" }, await this.AllocateAsync(1, save: true));
    }

    [Fact]
    public async Task Allocate_ThrowsWhenTheNetworkIsExhausted()
    {
        await this.AllocateAsync(1, save: true, ipManager => ipManager.AddManual("192.168.1.5"));
        await this.app.InScopeAsync(async sp =>
        {
            var db = sp.GetRequiredService<SqlDbContext>();
            (await db.SysConfig.FindAsync("config"))!.StartIP = "192.168.1.253";
            await db.SaveChangesAsync();
            sp.GetRequiredService<IpManager>().Reload();
            return 0;
        });

        Assert.Equal(new[] { "192.168.1.253", "192.168.1.254" }, await this.AllocateAsync(2, save: true));
        await Assert.ThrowsAsync<ArgumentException>(() => this.AllocateAsync(1, save: true));
    }

    [Fact]
    public async Task UnsavedAllocationsAreGivenBack_AndReturnedAddressesAreReused()
    {
        Assert.Equal(new[] { "192.168.1.5" }, await this.AllocateAsync(1, save: false));
        Assert.Equal(new[] { "192.168.1.5", "192.168.1.6" }, await this.AllocateAsync(2, save: true));

        await this.AllocateAsync(0, save: true, ipManager => ipManager.Return("192.168.1.5"));

        Assert.Equal(new[] { "192.168.1.5", "192.168.1.7" }, await this.AllocateAsync(2, save: true));
    }

    [Fact]
    public async Task SysConfigUpdate_ValidatesTheStartIpAndReloadsThePool()
    {
        var edit = new SysConfigEdit
        {
            Name = "新小区",
            Address = "地址",
            Tel = "000",
            Gateway = "10.0.0.1",
            SubnetMask = "255.255.0.0",
            StartIP = "10.0.1.0",
            Dns = "10.0.0.1",
        };

        await this.app.InScopeAsync(sp => sp.GetRequiredService<SysConfigService>().UpdateAsync(edit));

        Assert.Equal(new[] { "10.0.1.1" }, await this.AllocateAsync(1, save: true));
        var root = await this.app.InScopeAsync(async sp => await sp.GetRequiredService<SqlDbContext>().RoomStruct.FindAsync("RS0"));
        Assert.Equal("新小区", root!.FullName);

        edit.StartIP = "10.1.0.1";
        var ex = await Assert.ThrowsAsync<ArgumentException>(() => this.app.InScopeAsync(sp => sp.GetRequiredService<SysConfigService>().UpdateAsync(edit)));
        Assert.Equal(Resx.invalid_ip.Format("10.1.0.1"), ex.Message);
    }

    public void Dispose() => this.app.Dispose();
}
