/*
 * Copies data from a legacy SQL Server database into the current SqlDbContext table by table, and
 * copies referenced files from the legacy web root into the local wwwroot. MigrationAsync reads
 * each legacy table through SqlGetAllAsync and passes it to MigrateAsync. The rows returned for
 * one table then filter the child tables that follow, so parents must be migrated before their
 * children. Fields that tie records to cloud or intercom accounts are cleared during the copy. All
 * additions commit in one SaveChangesAsync, after which device addresses are reloaded and MQTT
 * clients are disconnected.
 */
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Application.LocalNetworks;
using System.Linq.Expressions;
using Application.LocalMqtts;
using System.Runtime.CompilerServices;
using Domain.Models;
using QMapper;

namespace Application.V1Migrations
{
    /// <summary>
    /// 数据库迁移服务
    /// </summary>
    public class V1MigrateService : ScopedApplicationService
    {
        private readonly SqlDbContext dbContext;
        private readonly IpManager ipManager;
        private readonly LocalMqttService localMqttService;
        private readonly V1Options v1Options;

        /// <summary>
        /// 数据库迁移
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="v1Options"></param>
        public V1MigrateService(
           SqlDbContext dbContext,
           IOptionsMonitor<V1Options> v1Options,
           IpManager ipManager,
           LocalMqttService localMqttService)
        {
            this.dbContext = dbContext;
            this.ipManager = ipManager;
            this.localMqttService = localMqttService;
            // CurrentValue is read once here, so option changes made after construction do not
            // reach this instance.
            this.v1Options = v1Options.CurrentValue;
        }

        /// <summary>
        /// 开始执行
        /// </summary>
        /// <param name="v1WebRoot"></param>
        /// <returns></returns>
        public async Task<int> MigrationAsync(string v1WebRoot)
        {
            // The legacy connection lives only for this call and is disposed when the method
            // returns.
            using var db = new SqlConnection(v1Options.ConnectionString);

            // 更新配置信息
            var v1Configs = await this.SqlGetAllAsync<OldSysConfig>(db);
            var v1Config = v1Configs.FirstOrDefault();
            // A LocalIp of zero leaves the current configuration and root structure untouched.
            if (v1Config != null && v1Config.LocalIp != 0)
            {     
                var config = await this.dbContext.SysConfig.FirstOrDefaultAsync();
                // Every mapped field except Id is copied onto the existing first SysConfig row, so
                // that row keeps its key.
                v1Config.AsMap().Ignore(item => item.Id).To(config);

                // 重新为第一结构更新名字
                var structFirst = await this.dbContext.RoomStruct.FindAsync(RoomStruct.RootId);
                // The root room structure takes the migrated configuration name for both its short
                // and full name.
                structFirst.Name = config.Name;
                structFirst.FullName = config.Name;
            }

            // 房间结构
            var roomStructs = await MigrateAsync<RoomStruct>(db, item => true);

            // 社区机轮训门禁机，在新版作废
            var machines = await MigrateAsync<EntranceMachine>(db,
                item => roomStructs.Any(i => i.Id == item.RoomStructId),
                item =>
                {
                    // Intercom and online state are reset on each copied entrance machine.
                    item.UseIntercom = false;
                    item.IntercomUserId = null;
                    item.IntercomLoginToken = null;
                    item.IsOnline = false;
                });

            // 呼叫机
            await MigrateAsync<CallingMachine>(db,
                item => roomStructs.Any(i => i.Id == item.RoomStructId));

            // 房间门禁机
            await MigrateAsync<RoomEntranceMachine>(db,
                 item => roomStructs.Any(i => i.Id == item.RoomStructId));

            // 室内机
            await MigrateAsync<IndoorMachine>(db,
                 item => roomStructs.Any(i => i.Id == item.RoomStructId));

            // 房屋
            var houses = await MigrateAsync<House>(db, item => true, item =>
            {
                // Cloud and intercom bindings are cleared so migrated houses start unbound.
                item.CloudId = null;
                item.CloudAccount = null;
                item.CloudEnable = false;
                item.OtherIntercomsJson = null;
                item.IntercomUserId = null;
                item.IntercomLoginToken = null;
            });

            // 房卡
            await MigrateAsync<Card>(db,
                item => houses.Any(i => i.Id == item.HouseId));

            // 人脸
            await MigrateAsync<Face>(db,
                item => houses.Any(i => i.Id == item.HouseId));

            // 住户结构
            await MigrateAsync<HouseRoom>(db,
                 item => houses.Any(i => i.Id == item.HouseId) &&
                 roomStructs.Any(i => i.Id == item.RoomStructId));

            // 房屋访客机
            await MigrateAsync<HouseEntranceMachine>(db,
                 item => machines.Any(i => i.Id == item.EntranceMachineId));

            // 公告
            await MigrateAsync<Announcement>(db, item => true);

            // 公告发布
            await MigrateAsync<AnnouncementPublish>(db,
                item => machines.Any(i => i.Id == item.EntranceMachineId));

            // 室内机公告发布
            await MigrateAsync<AnnouncementIndoorPublish>(db,
                 item => roomStructs.Any(i => i.Id == item.RoomStructId));

            // 留言
            await MigrateAsync<LeaveVideo>(db,
                item => roomStructs.Any(i => i.Id == item.RoomStructId) &&
                machines.Any(i => i.Id == item.EntranceMachineId), item =>
               {
                   // The file copy runs inside the transform, so it happens for every row that
                   // passes the filter, even when the row already exists in the target.
                   CopyToWwwRoot(v1WebRoot, item.VideoUrl);
               });

            // 模板
            await MigrateAsync<Template>(db, item => true, item =>
            {
                CopyToWwwRoot(v1WebRoot, item.FileUri);
            });

            // 备份包
            await MigrateAsync<BackupPackage>(db,
                item => roomStructs.Any(i => i.Id == item.RoomStructId),
                item =>
                {
                    CopyToWwwRoot(v1WebRoot, item.FileUri);
                });

            // This is the only save in the method, so an exception anywhere earlier leaves the
            // method with nothing written.
            var count = await dbContext.SaveChangesAsync();

            // 更新设备号标识
            this.ipManager.Reload();

            // 断开客户端连接
            await localMqttService.DisconnectAllClientsAsync();

            // The count is the number of entries written by the save, and it includes any
            // configuration and root structure updates.
            return count;
        }

        /// <summary>
        /// 复制到旧Wwwroot下
        /// </summary>
        /// <param name="v1WebRoot"></param>
        /// <param name="fileUrl"></param>
        private static void CopyToWwwRoot(string v1WebRoot, string fileUrl)
        {
            // A missing web root or an empty file path means there is nothing to copy.
            if (v1WebRoot.IsNullOrEmpty() || fileUrl.IsNullOrEmpty())
            {
                return;
            }

            var subPath = fileUrl.Replace("/", "\\").TrimStart('\\');
            var fileName = Path.Combine(v1WebRoot, subPath);
            var targetFileName = Path.Combine("wwwroot", subPath);

            // Existing target files are never overwritten, and missing source files are skipped
            // without error.
            if (File.Exists(fileName) &&
                File.Exists(targetFileName) == false)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));
                File.Copy(fileName, targetFileName);
            }
        }

        /// <summary>
        /// 迁移
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="db"></param>
        /// <param name="where"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private async Task<T[]> MigrateAsync<T>(DbConnection db, Func<T, bool> where, Action<T> transform = null)
               where T : class, IStringIdable, new()
        {
            // The whole legacy table is loaded, and filtering happens in memory.
            var all = await SqlGetAllAsync<T>(db);

            var set = this.dbContext.Set<T>();
            foreach (var item in all)
            {
                if (where(item))
                {
                    // A mapped copy is added rather than the legacy object itself, and the
                    // transform changes only that copy.
                    var mapData = item.AsMap().To<T>();
                    transform?.Invoke(mapData);

                    // This check queries the database, so a row whose Id already exists there is
                    // skipped and the existing data is kept.
                    var exists = await set.AnyAsync(item => item.Id == mapData.Id);
                    if (exists == false)
                    {
                        set.Add(mapData);
                    }
                }
            }

            // Returns every row that passed the filter, including ones already present, so the
            // children of pre-existing parents still migrate.
            return all.Where(where).ToArray();
        }

        /// <summary>
        /// 查询所有
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="db"></param>
        /// <returns></returns>
        private async Task<T[]> SqlGetAllAsync<T>(DbConnection db)
            where T : class, IStringIdable, new()
        {
            var attr = typeof(T).GetCustomAttribute<TableAttribute>();
            // Without a TableAttribute, the class name is used as the table name.
            var tableName = attr?.Name ?? typeof(T).Name;

            // sys.tables is SQL Server's catalog. A table missing from the legacy schema yields an
            // empty array instead of a query error.
            var tableExists = (int)await db.ExecuteScalarAsync($"select count(*) from sys.tables where name='{tableName}'") >= 1;
            if (tableExists == false)
            {
                return Array.Empty<T>();
            }

            return await db.SqlQueryAsync<T>($"select * from {tableName}");
        }
    }
}
