/*
 * Runs against the services built by AppServices on a throwaway SQLite file. The first test checks
 * that LocalMqttService.PushAsync throws when a message carries data of a type other than the one
 * its message type expects, and accepts matching data or no data at all. The second adds a media
 * position, links an equipment type to it, then deletes that link in a separate scope and expects
 * one row to be affected.
 */
using Application.LocalMqtts;
using Application.Medias;
using Domain;
using Domain.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Application.Tests;

/// <summary>
/// The data-type check every message pushed to the local MQTT broker goes through.
/// </summary>
public sealed class LocalMqttTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own database
    /// file, which Dispose removes.
    /// </summary>
    private readonly AppServices app = new();

    [Fact]
    public async Task Push_RejectsDataOfAnotherType_AndAcceptsMatchingOrNoData()
    {
        var mqttService = this.app.Services.GetRequiredService<LocalMqttService>();

        await mqttService.PushAsync(new LocalMqttMessage(new Card(), LocalMessageType.Card_AddOrUpdate), "em1");
        await mqttService.PushAsync(new LocalMqttMessage<DeleteKey> { Data = new DeleteKey("c1"), Type = LocalMessageType.Card_Delete });
        await mqttService.PushAsync(new LocalMqttMessage { Type = LocalMessageType.Reboot }, "em1");

        // A DeleteKey sent as Card_AddOrUpdate is refused, and the exception message is expected
        // to name Card, the data type that message type requires.
        var ex = await Assert.ThrowsAsync<Exception>(() => mqttService.PushAsync(new LocalMqttMessage(new DeleteKey("c1"), LocalMessageType.Card_AddOrUpdate), "em1"));
        Assert.Contains(nameof(Card), ex.Message);
    }

    [Fact]
    public async Task RemovingAPositionDeviceType_PushesAValidDelete()
    {
        // The link's id is read back by its equipment type, T1, because the value AddAsync returns
        // is not used as the entity.
        var id = await this.app.InScopeAsync(async sp =>
        {
            var db = sp.GetRequiredService<SqlDbContext>();
            db.MediaPosition.Add(new MediaPosition { Id = "p1", Name = "首页" });
            await db.SaveChangesAsync();
            var service = sp.GetRequiredService<MediaPositionEqTypeService>();
            await service.AddAsync("T1", "p1");
            return (await service.FindAsync(item => item.EqType == "T1"))!.Id;
        });

        // Deleting in a new scope gives the service a new SqlDbContext, so the link is loaded from
        // the database and not from the change tracker of the scope that added it.
        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<MediaPositionEqTypeService>().DeleteAsync(id)));
    }

    public void Dispose() => this.app.Dispose();
}
