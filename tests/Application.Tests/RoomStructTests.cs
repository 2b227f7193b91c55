/*
 * Tests RoomStructService on a new AppServices database whose only node at the start is the root
 * RS0. WithServiceAsync runs each call in its own DI scope, so each step gets a new service and
 * context, and later steps see only what earlier ones saved. FullNamesAsync reads every node's id
 * and full name straight from the SqlDbContext, so the tests check stored values rather than what
 * the service returned.
 */
using Application.RoomStructs;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Application.Tests;

/// <summary>
/// Room-structure naming and full names (A4).
/// </summary>
public sealed class RoomStructTests : IDisposable
{
    private readonly AppServices app = new();

    private Task<T> WithServiceAsync<T>(Func<RoomStructService, Task<T>> action)
    {
        return this.app.InScopeAsync(sp => action(sp.GetRequiredService<RoomStructService>()));
    }

    private Task<Dictionary<string, string>> FullNamesAsync()
    {
        return this.app.InScopeAsync(sp => sp.GetRequiredService<SqlDbContext>().RoomStruct.ToDictionaryAsync(item => item.Id, item => item.FullName));
    }

    [Fact]
    public async Task BatchAdd_NamesBuildingsUnitsAndRooms_AndSkipsExistingNodes()
    {
        // 2 buildings × 1 unit give 4 nodes, and 2 floors × 2 rooms in each unit give 8 rooms, so
        // 12 nodes are expected; floors add no nodes, as the room's parent checked below is the
        // unit.
        var ranges = new[]
        {
            new StructNodeRange("栋", 1, 2),
            new StructNodeRange("单元", 1, 1),
            new StructNodeRange("层", 1, 2),
            new StructNodeRange("室", 1, 2),
        };

        Assert.Equal(12, await this.WithServiceAsync(service => service.BatchAddAsync(ranges)));
        // Widening rooms to 1–3 adds only room 3 on each floor: 2 buildings × 2 floors = 4 new
        // nodes, while the 12 nodes already there are skipped, bringing the rooms to 8 + 4 = 12.
        ranges[3].End = 3;
        Assert.Equal(4, await this.WithServiceAsync(service => service.BatchAddAsync(ranges)));

        var rooms = await this.app.InScopeAsync(sp => sp.GetRequiredService<SqlDbContext>().RoomStruct.Where(item => item.IsRoom).ToArrayAsync());
        Assert.Equal(12, rooms.Length);
        // A room name is its floor followed by a two-digit room number, so floor 1, room 3 gives
        // 103室, and its full name starts with the names of its building and unit.
        var room = Assert.Single(rooms, item => item.FullName == "2栋1单元103室");
        Assert.Equal("103室", room.Name);
        var unit = (await this.FullNamesAsync())[room.ParentId];
        Assert.Equal("2栋1单元", unit);
    }

    [Fact]
    public async Task Add_JoinsTheParentFullName_AndRejectsASiblingWithTheSameName()
    {
        var building = await this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { Name = "1栋" }));
        var room = await this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { ParentID = building.Id, Name = "101室", IsRoom = true }));

        Assert.Equal("1栋", building.FullName);
        Assert.Equal(building.Id, room.ParentId);
        Assert.Equal("1栋101室", room.FullName);

        // A sibling with the same name is refused even though this one is not a room; the error
        // arrives as an AggregateException whose message is the roomStruct_name_repeat resource
        // text.
        var ex = await Assert.ThrowsAsync<AggregateException>(() => this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { ParentID = building.Id, Name = "101室" })));
        Assert.Equal(Resx.roomStruct_name_repeat, ex.Message);
    }

    [Fact]
    public async Task Update_RenamesTheFullNamesOfAllDescendants()
    {
        var building = await this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { Name = "1栋" }));
        var unit = await this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { ParentID = building.Id, Name = "1单元" }));
        var room = await this.WithServiceAsync(service => service.AddAsync(new RoomStructInput { ParentID = unit.Id, Name = "101室", IsRoom = true }));

        // Only the building is renamed, yet the unit one level down and the room two levels down
        // must both get new full names.
        Assert.True(await this.WithServiceAsync(service => service.UpdateAsync(building.Id, new RoomStructEdit { Name = "9栋" })));

        var fullNames = await this.FullNamesAsync();
        Assert.Equal("9栋", fullNames[building.Id]);
        Assert.Equal("9栋1单元", fullNames[unit.Id]);
        Assert.Equal("9栋1单元101室", fullNames[room.Id]);
    }

    public void Dispose() => this.app.Dispose();
}
