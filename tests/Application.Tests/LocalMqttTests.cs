using Application.LocalMqtts;
using Application.Medias;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Application.Tests;

/// <summary>
/// The local MQTT broker's joins (N2, U2) and the data-type check every pushed message goes through.
/// </summary>
public sealed class LocalMqttTests : IDisposable
{
    private readonly AppServices app = new();

    [Fact]
    public void EveryMessageTypeDeclaresItsDataType()
    {
        var missing = typeof(LocalMessageType).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(item => item.GetCustomAttribute<DataAttribute>() == null)
            .Select(item => item.Name);

        Assert.Empty(missing);
    }

    [Fact]
    public async Task Push_RejectsDataOfAnotherType_AndAcceptsMatchingOrNoData()
    {
        var mqttService = this.app.Services.GetRequiredService<LocalMqttService>();

        await mqttService.PushAsync(new LocalMqttMessage(new Card(), LocalMessageType.Card_AddOrUpdate), "em1");
        await mqttService.PushAsync(new LocalMqttMessage<DeleteKey> { Data = new DeleteKey("c1"), Type = LocalMessageType.Card_Delete });
        await mqttService.PushAsync(new LocalMqttMessage { Type = LocalMessageType.Reboot }, "em1");

        var ex = await Assert.ThrowsAsync<Exception>(() => mqttService.PushAsync(new LocalMqttMessage(new DeleteKey("c1"), LocalMessageType.Card_AddOrUpdate), "em1"));
        Assert.Contains(nameof(Card), ex.Message);
    }

    [Fact]
    public async Task RemovingAPositionDeviceType_PushesAValidDelete()
    {
        var id = await this.app.InScopeAsync(async sp =>
        {
            var db = sp.GetRequiredService<SqlDbContext>();
            db.MediaPosition.Add(new MediaPosition { Id = "p1", Name = "首页" });
            await db.SaveChangesAsync();
            var service = sp.GetRequiredService<MediaPositionEqTypeService>();
            await service.AddAsync("T1", "p1");
            return (await service.FindAsync(item => item.EqType == "T1"))!.Id;
        });

        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<MediaPositionEqTypeService>().DeleteAsync(id)));
    }

    [Fact]
    public async Task ConnectedDevice_GoesOnline_AndItsSubscriptionsAreListed()
    {
        using (var scope = this.app.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
            db.EntranceMachine.Add(new EntranceMachine { Id = "em1", Name = "门口机", RoomStructId = "RS0", LoginAccount = "em1", LoginPassword = "p", LocalIp = "192.168.1.10" });
            await db.SaveChangesAsync();
        }
        var mqttServer = this.app.Services.GetRequiredService<MqttServer>();
        await mqttServer.StartAsync();

        using var client = new MqttClientFactory().CreateMqttClient();
        await client.ConnectAsync(new MqttClientOptionsBuilder().WithClientId("em1").WithTcpServer("127.0.0.1", this.app.MqttPort).Build());
        await client.SubscribeAsync("local/em1", MqttQualityOfServiceLevel.AtLeastOnce);

        var subscription = Assert.Single(this.app.Services.GetRequiredService<MqttSubscriptionProvider>().GetSubscriptions());
        Assert.Equal(("em1", "local/em1"), (subscription.ClientId, Assert.Single(subscription.TopicFilters).Topic));
        Assert.True(await this.IsOnlineAsync(true));

        await client.DisconnectAsync();
        Assert.False(await this.IsOnlineAsync(false));
        await mqttServer.StopAsync();
    }

    private async Task<bool> IsOnlineAsync(bool expected)
    {
        for (var i = 0; i < 50; i++)
        {
            var isOnline = await this.app.InScopeAsync(sp => sp.GetRequiredService<SqlDbContext>().EntranceMachine.Where(item => item.Id == "em1").Select(item => item.IsOnline).SingleAsync());
            if (isOnline == expected)
            {
                return isOnline;
            }
            await Task.Delay(100);
        }
        return !expected;
    }

    public void Dispose() => this.app.Dispose();
}
