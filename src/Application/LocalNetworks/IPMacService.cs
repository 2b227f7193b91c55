/*
 * Lists every address record as an IP/MAC pair and attaches the type and room name of any device
 * whose LocalIp equals that IP. The five device tables are merged into one query, inner-joined
 * with RoomStruct in the database, then left-joined in memory against the address records. An IP
 * with no matching device still appears once, with null MachineType and Position. An IP shared by
 * several devices appears once per device.
 */
using Application.IpHelpers;
using Domain;
using Domain.Enums;
using Microsoft.EntityFrameworkCore;
using System.Linq;
namespace Application.LocalNetworks;
public class IPMacService : ScopedApplicationService
{
    private readonly SqlDbContext db;
    private readonly AddressRecordService addressRecordService;

    public IPMacService(
        SqlDbContext db,
        AddressRecordService addressRecordService)
    {
        this.db = db;
        this.addressRecordService = addressRecordService;
    }

    public async Task<IpMac[]> GetIpNetsAsync()
    {
        var ipNets = addressRecordService.ToArray();

        var items = ipNets.Select(item => new IpMac { IPAddress = item.IPAddress.ToString(), MacAddress = item.MacAddress }).ToArray();

        // Union removes duplicate rows. Each branch sets a different MachineType constant, so
        // duplicates are only dropped within one table (same LocalIp and RoomStructId). Nothing
        // runs until ToArrayAsync below.
        var machines = (
            from item in db.EntranceMachine
            select new
            {
                item.LocalIp,
                item.RoomStructId,
                MachineType = MachineType.EM
            }
            ).Union(
                from item in db.IndoorMachine
                select new
                {
                    item.LocalIp,
                    item.RoomStructId,
                    MachineType = MachineType.IM
                }
                ).Union(
                    from item in db.CallingMachine
                    select new
                    {
                        item.LocalIp,
                        item.RoomStructId,
                        MachineType = MachineType.CM
                    }
                    ).Union(
                        from item in db.RoomEntranceMachine
                        select new
                        {
                            item.LocalIp,
                            item.RoomStructId,
                            MachineType = MachineType.RM
                        }
                        ).Union(
                            from item in db.MultiChannelAlarm
                            select new
                            {
                                item.LocalIp,
                                item.RoomStructId,
                                MachineType = MachineType.MA
                            }
                            );

        // This is an inner join, so a device whose RoomStructId matches no RoomStruct row is left
        // out of the results.
        var results = await db.RoomStruct.Join(
            machines, rs => rs.Id, item => item.RoomStructId, (rs, item) => new
            {
                item.LocalIp,
                item.MachineType,
                rs.FullName
            }).ToArrayAsync();


        // GroupJoin plus DefaultIfEmpty acts as a left outer join. An address with two matching
        // devices gives two IpMac rows, and one with none gives one row with null device fields.
        return items.GroupJoin(results, l => l.IPAddress, r => r.LocalIp, (l, g) => new { l, g })
               .SelectMany(a => a.g.DefaultIfEmpty(), (a, item) => new IpMac
               {
                   IPAddress = a.l.IPAddress,
                   MacAddress = a.l.MacAddress,
                   MachineType = item?.MachineType,
                   Position = item?.FullName
               }).ToArray();
    }
}
