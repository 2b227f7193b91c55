using Application.Announcements;
using Application.Houses;
using Domain;
using Domain.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Application.Tests;

/// <summary>
/// Joined views paged for the admin lists (A9, A17).
/// </summary>
public sealed class PagingViewTests : IDisposable
{
    private readonly AppServices app = new();

    public PagingViewTests()
    {
        using var scope = this.app.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
        db.RoomStruct.Add(new RoomStruct { Id = "b1", ParentId = "RS0", Name = "1栋", FullName = "1栋" });
        db.EntranceMachine.Add(new EntranceMachine { Id = "em1", Name = "1栋门口机", RoomStructId = "b1", LoginAccount = "em1", LoginPassword = "p", LocalIp = "192.168.1.10", Num = "0101" });
        db.EntranceMachine.Add(new EntranceMachine { Id = "em2", Name = "2号门口机", RoomStructId = "b1", LoginAccount = "em2", LoginPassword = "p", LocalIp = "192.168.1.11" });
        for (var i = 1; i <= 3; i++)
        {
            db.House.Add(new House { Id = $"h{i}", Name = $"住户{i}", HouseAdress = $"地址{i}" });
            db.HouseEntranceMachine.Add(new HouseEntranceMachine { Id = $"hem{i}", HouseId = $"h{i}", EntranceMachineId = "em1", CreateTime = DateTime.Now.AddMinutes(i) });
        }
        db.SaveChanges();
    }

    [Fact]
    public async Task HouseEntranceMachineView_JoinsHouseMachineAndStructure_AndPages()
    {
        var page = await this.app.InScopeAsync(sp => sp.GetRequiredService<HouseEntranceMachineService>()
            .GetPageViewAsync(string.Empty, 0, 2, item => item.EntranceMachineId == "em1"));

        Assert.Equal(3, page.TotalCount);
        Assert.Equal(new[] { "hem3", "hem2" }, page.DataArray.Select(item => item.HEM_ID));
        var view = page.DataArray[0];
        Assert.Equal(("住户3", "地址3", "1栋门口机", "0101", "1栋"), (view.HouseName, view.HouseAdress, view.EmName, view.Num, view.FullName));

        var many = await this.app.InScopeAsync(sp => sp.GetRequiredService<HouseEntranceMachineService>().GetManyAsync(item => item.HouseId == "h1"));
        Assert.Equal("hem1", Assert.Single(many).HEM_ID);
    }

    [Fact]
    public async Task Announcements_AreEditedPublishedOnceAndListedAsViews()
    {
        var announcement = await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementService>()
            .AddAsync(new AnnouncementInput { Title = "停水", TextContent = "明天停水" }, null));
        Assert.True(await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementService>()
            .UpdateAsync(announcement.Id, new AnnouncementInput { Title = "停水通知", TextContent = "明天停水" })));

        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementPublishService>().BatchAddAsync(announcement.Id, "em1")));
        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementPublishService>().BatchAddAsync(announcement.Id, "em1", "em2")));
        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementIndoorPublishService>().BatchAddAsync(announcement.Id, "b1", "b1")));

        var page = await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementPublishService>()
            .GetPageViewAsync("EmName", 0, 10, item => item.Title == "停水通知"));
        Assert.Equal(new[] { ("1栋门口机", "1栋"), ("2号门口机", "1栋") }, page.DataArray.Select(item => (item.EmName, item.FullName)));

        var indoor = await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementIndoorPublishService>().GetPageViewAsync("CreateTime desc", 0, 10, null));
        Assert.Equal(("停水通知", "1栋"), (indoor.DataArray.Single().Title, indoor.DataArray.Single().FullName));

        Assert.Equal(1, await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementPublishService>().DeleteAsync(page.DataArray[0].AP_Id)));
        var all = await this.app.InScopeAsync(sp => sp.GetRequiredService<AnnouncementService>().GetPageAsync("CreateTime desc", 0, 10, null));
        Assert.Equal("停水通知", all.DataArray.Single().Title);
    }

    public void Dispose() => this.app.Dispose();
}
