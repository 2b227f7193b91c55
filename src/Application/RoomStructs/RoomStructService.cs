/*
 * Manages a hierarchy of room structures stored in the roomstruct table. It adds single nodes or
 * batches, renames nodes while recomputing full names, deletes whole subtrees, and answers tree,
 * ancestor, descendant and machine lookups. Each write method saves through Db first and only then
 * pushes messages through the local MQTT service, one per affected row. Hierarchy walks rely on
 * two recursive SQL queries, GetParentsQuery and GetChildrenQuery, which the machine and delete
 * methods extend with further LINQ. Tree results are sorted by the numeric segments of FullName
 * before RoomStructDto.MergeAsTree assembles them.
 */
namespace Application.RoomStructs
{
    using Application.LocalMqtts;
    using Domain;
    using Domain.Models;
    using Microsoft.EntityFrameworkCore;
    using QMapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Security;
    using System.Threading.Tasks;

    public class RoomStructService : SqlDbContextService<RoomStruct>
    {
        /// <summary>
        /// Receives an AddOrUpdate or Delete message after every successful SaveChangesAsync in
        /// this class.
        /// </summary>
        private readonly LocalMqttService mqttService;

        public RoomStructService(SqlDbContext db, LocalMqttService mqttService) : base(db)
        {
            this.mqttService = mqttService;
        }

        private async Task<RoomStruct> AddAsync(RoomStruct model)
        {
            // Names must be unique among siblings only, so the same name may appear under
            // different parents.
            if (await Db.RoomStruct.AnyAsync(item => item.ParentId == model.ParentId && item.Name == model.Name))
            {
                throw new AggregateException(Resx.roomStruct_name_repeat);
            }
            // Only non-empty values shorter than 36 characters are hashed; values of 36 or more
            // characters are stored as given.
            if (!model.UnlockPassword.IsNullOrEmpty() && model.UnlockPassword.Length < 36)
            {
                model.UnlockPassword = model.UnlockPassword.ComputeHashString(true);
            }
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            var fullName = model.Name;
            // A child's FullName is its parent's FullName with the name appended and no separator.
            // For example, parent "A1" and name "B2" give "A1B2". If no parent row matches, the
            // lookup yields null, and null + "B2" is just "B2".
            if (model.ParentId != RoomStruct.RootId)
            {
                fullName = await Db.RoomStruct
                      .AsNoTracking()
                      .Where(item => item.Id == model.ParentId)
                      .Select(item => item.FullName)
                      .FirstOrDefaultAsync();
                fullName += model.Name;
            }
            model.FullName = fullName;
            Db.RoomStruct.Add(model);
            // The push comes after the save, so if saving throws, no message is sent.
            await Db.SaveChangesAsync();
            var message = new LocalMqttMessage<RoomStruct>
            {
                Data = model,
                Type = LocalMessageType.RoomStruct_AddOrUpdate
            };
            await mqttService.PushAsync(message);
            return model;
        }

        public async Task<int> BatchAddAsync(StructNodeRange[] structNodeRanges)
        {
            // Existing rows are passed to CreateTree together with the ranges. Only nodes flagged
            // IsCreateNew are inserted, which leaves nodes that already exist untouched.
            var structs = await Db.RoomStruct.ToArrayAsync();
            // A node with no children in the built tree becomes a room, and its ancestors become
            // non-room containers.
            var models = StructNode.CreateTree(structNodeRanges, structs)
                 .GetAllChildren()
                 .Where(item => item.IsCreateNew)
                 .Select(node => new RoomStruct
                 {
                     CreateTime = DateTime.Now,
                     FullName = node.FullName,
                     Name = node.Name,
                     Id = node.Id,
                     IsRoom = node.Children.Count == 0,
                     LastModifyTime = DateTime.Now,
                     ParentId = node.ParentId.NullThen(RoomStruct.RootId)
                 }).ToArray();
            Db.RoomStruct.AddRange(models);
            // Returns the number of rows written, not the number of messages pushed.
            var result = await Db.SaveChangesAsync();

            foreach (var model in models)
            {
                var message = new LocalMqttMessage<RoomStruct>
                {
                    Data = model,
                    Type = LocalMessageType.RoomStruct_AddOrUpdate
                };
                await mqttService.PushAsync(message);
            }
            return result;
        }


        public async Task<RoomStructDto[]> GetRoomStructTreeAsync(bool isIncludeRoom = false)
        {
            var predicate = Predicate.True<RoomStruct>();
            // When rooms are excluded, the filter is IsRoom == false. When they are included, no
            // filter applies, so rooms and non-room nodes are both returned.
            if (isIncludeRoom == false)
            {
                predicate = predicate.And(item => item.IsRoom == isIncludeRoom);
            }
            var query = Db.RoomStruct
                  .Where(predicate)
                  .Select(item => new RoomStructDto
                  {
                      Id = item.Id,
                      IsRoom = item.IsRoom,
                      FullName = item.FullName,
                      ParentId = item.ParentId,
                      Name = item.Name,
                      NickName = item.NickName,
                      UnlockPassword = item.UnlockPassword
                  });
            var dtos = await query.ToArrayAsync();
            // Sorting before merging fixes the order in which siblings are fed into MergeAsTree.
            var result = RoomStructDto.MergeAsTree(dtos.OrderByNumberSegments(item => item.FullName).ToArray());
            return result;
        }



        public async Task<RoomStructDto[]> GetTreeByMachineAsync()
        {
            // Machines are shaped as DTOs whose parent is their RoomStructId, so MergeAsTree hangs
            // each one beneath its room.
            var allMachines = await Db.EntranceMachine.Select(item => new RoomStructDto
            {
                Id = item.Id,
                IsRoom = false,
                FullName = item.Name,
                IsMachine = true,
                ParentId = item.RoomStructId,
                Name = item.Name
            }).ToArrayAsync();
            var machineOwnerIds = allMachines.Select(item => item.ParentId).ToArray();
            // Fetches every ancestor of each machine's room, including the room itself, so the
            // tree contains complete paths down to the machines.
            var parents = await GetParentsAsync(machineOwnerIds);
            var list = parents.Select(item => new RoomStructDto
            {
                Id = item.Id,
                IsRoom = item.IsRoom,
                FullName = item.FullName,
                ParentId = item.ParentId,
                Name = item.Name,
                UnlockPassword = item.UnlockPassword,
                NickName = item.NickName
            }).OrderByNumberSegments(item => item.FullName).Concat(allMachines);
            // The sorted structure nodes come first and the machines are appended after them.
            return RoomStructDto.MergeAsTree(list.ToArray());
        }

        public async Task<RoomStruct> AddAsync(RoomStructInput input, string? id = null)
        {
            var model = input.AsMap().To<RoomStruct>();
            // A null id lets the private AddAsync assign a fresh Guid16 value.
            model.Id = id;
            return await AddAsync(model);
        }

        public async Task<bool> UpdateAsync(string id, RoomStructEdit input)
        {
            // Every row is loaded and tracked because the Tree needs the whole hierarchy. The
            // FullName edits made on these tracked entities are then saved by the single
            // SaveChangesAsync below.
            var allRoomStructs = await Db.RoomStruct.ToArrayAsync();
            var roomStruct = allRoomStructs.FirstOrDefault(item => item.Id == id);
            if (roomStruct == null)
            {
                return false;
            }
            input.AsMap().To(roomStruct);
            if (!roomStruct.UnlockPassword.IsNullOrEmpty() && roomStruct.UnlockPassword.Length < 36)
            {
                roomStruct.UnlockPassword = roomStruct.UnlockPassword.ComputeHashString(true);
            }
            var tree = new Tree(allRoomStructs);
            // The edited node and all of its descendants are collected. Renaming a node changes
            // the FullName of every node beneath it, so all of them are recomputed.
            var nodes = tree.FindNodes(id);
            var changeNodes = nodes.Union(nodes.SelectMany(item => item.GetAllChildren())).ToArray();
            foreach (var node in changeNodes)
            {
                node.Value.FullName = node.GetFullName();
            }

            var result = await Db.SaveChangesAsync();

            foreach (var node in changeNodes)
            {
                var message = new LocalMqttMessage<RoomStruct>
                {
                    Data = node.Value,
                    Type = LocalMessageType.RoomStruct_AddOrUpdate
                };
                await mqttService.PushAsync(message);
            }
            // Returns false when the id is not found, and also when saving wrote no rows even
            // though the node exists.
            return result > 0;
        }

        public async Task<int> DeleteAsync(string id)
        {
            // The recursive query includes the starting row, so the node and its entire subtree
            // are deleted together.
            var childrenNodes = await GetChildrensAsync(id);
            foreach (var node in childrenNodes)
            {
                Db.Entry(node).State = EntityState.Deleted;
            }

            var result = await Db.SaveChangesAsync();
            foreach (var node in childrenNodes)
            {
                // Delete messages carry only the id of each removed row.
                var message = new LocalMqttMessage
                {
                    Data = new DeleteKey(node.Id),
                    Type = LocalMessageType.RoomStruct_Delete
                };
                await mqttService.PushAsync(message);
            }
            return result;
        }

        public async Task<T[]> OrderByRoomSegmentsAsync<T>(IEnumerable<T> datas) where T : IRoomStructable
        {
            var rss = await Db.RoomStruct.Select(item => new { item.Id, item.FullName }).ToArrayAsync();
            // This join runs in memory. Items whose RoomStructId matches no row are dropped from
            // the result.
            var query = from rs in rss
                        join data in datas on rs.Id equals data.RoomStructId
                        select new { data, rs.FullName };

            var result = query.OrderByNumberSegments(item => item.FullName).Select(item => item.data).ToArray();
            return result;
        }

        public Task<RoomStruct[]> GetChildrensAsync(params string[] id)
        {
            return GetChildrenQuery(id).ToArrayAsync();
        }

        public Task<RoomStruct[]> GetParentsAsync(params string[] id)
        {
            return GetParentsQuery(id).ToArrayAsync();
        }

        public async Task<RoomStruct[]> GetEmptyRoomsAsync(string id)
        {
            // Only the ids of the subtree are needed, so tracking is turned off.
            var childrenQuery = GetChildrenQuery(id).AsNoTracking();
            var children = await childrenQuery.ToArrayAsync();
            var ids = children.Select(item => item.Id);
            // Returns every room outside the subtree of id. The in-memory ids are sent to the
            // database as an IN list.
            var query = Db.RoomStruct.Where(item => item.IsRoom == true && !ids.Contains(item.Id));
            return await query.ToArrayAsync();
        }


        public Task<string[]> GetChildrenMachineIdsAsync<TMachine>(params string[] id) where TMachine : class, IRoomStructable, IStringIdable
        {
            var childrenQuery = GetChildrenQuery(id);
            var machines = Db.Set<TMachine>();
            // The join is composed onto the raw recursive SQL, so filtering by RoomStructId
            // happens in the database.
            var machinesQuery = childrenQuery
                 .Join(machines, rs => rs.Id, d => d.RoomStructId, (rs, d) => d)
                 .Select(item => item.Id);
            return machinesQuery.ToArrayAsync();
        }

        public async Task<string[]> GetParentsMachineIdsAsync<TMachine>(params string[] id) where TMachine : class, IRoomStructable, IStringIdable
        {
            var parentQuery = GetParentsQuery(id);
            var machines = Db.Set<TMachine>();
            var machinesQuery = parentQuery
                 .Join(machines, rs => rs.Id, d => d.RoomStructId, (rs, d) => d)
                 .Select(item => item.Id);
            return await machinesQuery.ToArrayAsync();
        }

        public Task<TMachine[]> GetChildrenMachinesAsync<TMachine>(params string[] id) where TMachine : class, IRoomStructable
        {
            // The always-true predicate leaves the machine set unfiltered.
            return GetChildrenMachinesAsync<TMachine>(item => true, id);
        }

        public async Task<TMachine[]> GetChildrenMachinesAsync<TMachine>(Expression<Func<TMachine, bool>> @where, params string[] id) where TMachine : class, IRoomStructable
        {
            var childrenQuery = GetChildrenQuery(id);
            var machines = Db.Set<TMachine>().Where(@where);
            var machinesQuery = childrenQuery
                 .Join(machines, rs => rs.Id, d => d.RoomStructId, (rs, d) => d);
            return await machinesQuery.ToArrayAsync();
        }


        public Task<TMachine[]> GetParentsMachinesAsync<TMachine>(params string[] id) where TMachine : class, IRoomStructable
        {
            // Same as the children overload, but walks upward to the ancestors instead of
            // downward.
            return GetParentsMachinesAsync<TMachine>(item => true, id);
        }

        public async Task<TMachine[]> GetParentsMachinesAsync<TMachine>(Expression<Func<TMachine, bool>> @where, params string[] id) where TMachine : class, IRoomStructable
        {
            var parentQuery = GetParentsQuery(id);
            var machines = Db.Set<TMachine>().Where(@where);
            var machinesQuery = parentQuery
                 .Join(machines, rs => rs.Id, d => d.RoomStructId, (rs, d) => d);
            return await machinesQuery.ToArrayAsync();
        }

        public IQueryable<RoomStruct> GetParentsQuery(params string[] id)
        {
            // An empty id list would produce "in ()", which is invalid SQL, so an always-empty
            // query is returned instead.
            if (id == null || id.Length == 0)
                return Db.RoomStruct.Where(item => false);
            // Builds numbered placeholders. For example, three ids produce "{0},{1},{2}".
            // FromSqlRaw binds each placeholder to the matching id as a parameter rather than
            // pasting the id text into the SQL.
            var inValues = string.Join(',', id.Select((item, index) => $"{{{index}}}"));
            // The anchor selects the given rows, and each recursion step adds the row whose id
            // equals the current row's parentid. DISTINCT removes ancestors reached from several
            // starting ids.
            var sql = $@"
                SELECT DISTINCT * FROM(
                    WITH RECURSIVE T AS (
		                    SELECT *
		                    FROM roomstruct
		                    WHERE id in ({inValues})
		                    UNION ALL
		                    SELECT cs.*
		                    FROM roomstruct cs
			                JOIN T ON cs.id = T.parentid
	                )
                    SELECT * FROM T
                ) as cs";
            return Db.RoomStruct.FromSqlRaw(sql, id.Cast<object>().ToArray());
        }

        public IQueryable<RoomStruct> GetChildrenQuery(params string[] id)
        {
            if (id == null || id.Length == 0)
                return Db.RoomStruct.Where(item => false);
            var inValues = string.Join(',', id.Select((item, index) => $"{{{index}}}"));
            // Mirrors GetParentsQuery but follows parentid downward, adding every row whose parent
            // is already in T. The result includes the starting rows and all of their descendants.
            var sql = $@"
                SELECT DISTINCT * FROM(
                    WITH RECURSIVE T AS (
		                    SELECT *
		                    FROM roomstruct
		                    WHERE id in ({inValues})
		                    UNION ALL
		                    SELECT cs.*
		                    FROM roomstruct cs
			                JOIN T ON cs.parentid = T.id
	                )
                    SELECT * FROM T
                ) as cs";
            return Db.RoomStruct.FromSqlRaw(sql, id.Cast<object>().ToArray());
        }

        public async Task<bool> SetUnlockPasswordAsync(string id, string password)
        {
            var roomStruct = await Db.RoomStruct.FindAsync(id);
            if (roomStruct == null)
            {
                return false;
            }
            // Unlike AddAsync and UpdateAsync, the password is hashed whatever its length.
            roomStruct.UnlockPassword = password.ComputeHashString(true);
            await Db.SaveChangesAsync();
            var message = new LocalMqttMessage<RoomStruct>
            {
                Data = roomStruct,
                Type = LocalMessageType.RoomStruct_AddOrUpdate
            };
            await mqttService.PushAsync(message);
            return true;
        }
    }
}
