/*
 * Creates, updates and deletes multi-channel alarms for a dormitory building, allocating and
 * returning their local IPs through a shared IpManager. Room names under the building are parsed
 * by their leading digits into floor and room-number parts: the last two digits are the room
 * number and the ones before them are the floor. Batch creation builds the configured number of
 * alarms for every floor up to the highest one and maps the requested channels onto matching
 * rooms. Each method saves the database first and calls ipManager.SaveChanges after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core;
using Domain;
using Domain.Models;
using Application.LocalNetworks;
using Microsoft.EntityFrameworkCore;

namespace Application.MultiChannelAlarms
{

    public class MultiChannelAlarmService : SqlDbContextService<MultiChannelAlarm>
    {
        private readonly IpManager ipManager;

        public MultiChannelAlarmService(SqlDbContext db, IpManager ipManager) : base(db)
        {
            this.ipManager = ipManager;
        }

        public async Task BatchCreateAsync(BatchCreateInput input)
        {
            var multiChannelAlarmList = new List<MultiChannelAlarm>();
            var alarmChannelList = new List<AlarmChannel>();
            var roomstruct = await Db.RoomStruct.FindAsync(input.RoomStructId);//获取宿舍楼
            // Keys are the leading digits of each room name, e.g. "305室" gives "305". ToDictionary
            // throws if two rooms share the same leading digits.
            var roomStructs = await Db.RoomStruct.Where(item => item.ParentId == input.RoomStructId && item.IsRoom)
                .Select(item => new { item.Id, Name = Regex.Match(item.Name, @"^\d+").Value })
                .ToArrayAsync();
            var rooms = roomStructs.ToDictionary(kv => kv.Name, kv => kv.Id);
            var maxFloor = await GetMaxFloor(roomstruct.Id);
            // Floors are numbered from 1 up to the highest floor parsed from the room names, so
            // every floor, even an empty one, gets its alarms.
            for (int floorIndex = 1; floorIndex <= maxFloor; floorIndex++)
            {
                var floorAlarms = new List<MultiChannelAlarm>();
                for (int AlarmIndex = 0; AlarmIndex < input.MultiChannelAlarmCount; AlarmIndex++)
                {
                    var multiChannelAlarm = new MultiChannelAlarm
                    {
                        Channels = input.ChannelsPerAlarm,
                        Id = Guid16.NewGuid16().ToString(),
                        LocalIp = ipManager.Allocate(),
                        Name = $"{roomstruct.FullName}{floorIndex}层{input.ChannelsPerAlarm}路报警器{AlarmIndex + 1}",
                        RoomStructId = roomstruct.Id,
                    };
                    floorAlarms.Add(multiChannelAlarm);
                }
                foreach (var item in input.ChannelRooms ?? Array.Empty<ChannelRoom>())
                {
                    // The floor is joined with the room number padded to two digits: floor 3 and
                    // Room 5 give "305". A channel whose room is missing on this floor is skipped.
                    var roomIndex = $"{floorIndex}{item.Room:00}";
                    if (rooms.TryGetValue(roomIndex, out var roomStructId) == false) continue;
                    var alarmChannel = new AlarmChannel
                    {
                        Id = Guid16.NewGuid16().ToString(),
                        AlarmType = item.AlarmType,
                        ChannelIndex = item.ChannelIndex,
                        MultiChannelAlarmId = floorAlarms[item.AlarmIndex].Id,
                        RoomStructId = roomStructId
                    };
                    alarmChannelList.Add(alarmChannel);
                }
                multiChannelAlarmList.AddRange(floorAlarms);
            }
            Db.MultiChannelAlarm.AddRange(multiChannelAlarmList);
            Db.AlarmChannel.AddRange(alarmChannelList);
            await Db.SaveChangesAsync();
            // The IP allocations made above are committed only after the database save has
            // succeeded. If SaveChangesAsync throws, this call is not reached.
            this.ipManager.SaveChanges();
        }

        private async Task<int> GetMaxFloor(string roomStructId)
        {
            var roomStructs = await Db.RoomStruct.Where(item => item.ParentId == roomStructId && item.IsRoom).Select(item => item.Name).ToArrayAsync();
            // Each name's first match of any character followed by digits has its last two
            // characters cut off, leaving the floor: "305" gives "3" and "1201" gives "12". Max
            // throws when the building has no rooms.
            return roomStructs.Select(item => Regex.Match(item, @".\d+").Value)
         .Select(item =>
         {
             return item.Substring(0, item.Length - 2);
         })
         .Select(item => int.Parse(item))
         .Max();
        }

        public async Task<RoomRange> GetRoomRange(string roomStructId)
        {
            var roomstructs = await Db.RoomStruct.Where(item => item.ParentId == roomStructId && item.IsRoom).Select(item => item.Name).ToArrayAsync();
            // The last two digits of each match are kept as the room number within its floor:
            // "305" gives 5 and "1212" gives 12.
            var rooms = roomstructs.Select(item => Regex.Match(item, @".\d+").Value)
              .Select(item =>
              {
                  var end = item.Length - 2;
                  return item.Substring(end, item.Length - end);
              })
              .Select(item => int.Parse(item))
              .OrderBy(item => item);
            // Start and End are the smallest and largest room numbers over all floors, or 0 for
            // both when there are no rooms.
            return new RoomRange()
            {
                Start = rooms.FirstOrDefault(),
                End = rooms.LastOrDefault(),
            };
        }

        public async Task UpdateAsync(string id, MultiChannelAlarmInput input)
        {
            var multiChannelAlarmEntity = await FindAsync(id);
            if (multiChannelAlarmEntity == null)
            {
                throw new ArgumentException($"无效的报警器id：{id}");
            }
            // The IP pool is touched only when the IP changes: the old address is returned and the
            // new one is registered as manual before the entity is updated.
            if (multiChannelAlarmEntity.LocalIp != input.LocalIp)
            {
                ipManager.Return(multiChannelAlarmEntity.LocalIp);
                ipManager.AddManual(input.LocalIp);
            }
            await Db.MultiChannelAlarm.UpdateFromAsync(input, id);
            await Db.SaveChangesAsync();
            this.ipManager.SaveChanges();
        }

        public async Task DeleteAsync(string id)
        {
            var model = await Db.MultiChannelAlarm.RemoveAsync(id);
            await Db.SaveChangesAsync();
            // An IP is returned only when a row was actually removed, so an unknown id leaves the
            // IP pool unchanged.
            if (model != null)
            {
                this.ipManager.Return(model.LocalIp);
                this.ipManager.SaveChanges();
            }
        }
    }

    public class RoomRange
    {
        public int Start { get; set; }

        public int End { get; set; }
    }
}
