using Application.DbBackups;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Application.IpHelpers;

namespace HostApp.HostedServices
{
    class DbMigrationHostedService : Core.HostedService
    {
        private readonly ILogger<DbMigrationHostedService> logger;
        private readonly string dbDir = "db";

        public DbMigrationHostedService(
            IServiceProvider services,
            ILogger<DbMigrationHostedService> logger)
            : base(services)
        {
            this.logger = logger;
        }

        protected override async Task StartAsync(CancellationToken stoppingToken)
        {
            using var scope = this.CreateScopeServiceProvider();
            var db = scope.GetService<SqlDbContext>();
            scope.GetService<DbBackupService>().AutoBackup(7);
            await this.MigrateDatabaseAsync(db);
            await db.Database.ExecuteSqlRawAsync("PRAGMA journal_mode=DELETE"); // 备份与还原直接复制db文件，不用WAL日志
            await this.InitDataBaseAsync(db);
        }

        private async Task MigrateDatabaseAsync(SqlDbContext db)
        {
            var migrations = await db.Database.GetPendingMigrationsAsync();
            if (migrations.Any())
            {
                this.logger.LogInformation($"将进行迁移: {string.Join(", ", migrations)}");
                Directory.CreateDirectory(this.dbDir);
                await db.Database.MigrateAsync();
                this.logger.LogInformation($"迁移工作完成");
            }
            else
            {
                this.logger.LogInformation($"没有迁移的任务");
            }
        }

        private async Task InitDataBaseAsync(SqlDbContext db)
        {
            if (await db.SysConfig.AnyAsync() == false)
            {
                var config = new SysConfig
                {
                    Id = Guid16.NewGuid16().ToString(),
                    Name = "Obdeza",
                    Address = "Sample City, Sample Province",
                    Tel = "000-0000000",
                    LogsRetainDays = 30,
                    AutoUpgrade = true, // 与模型的默认值一致
                    CreateTime = DateTime.Now,
                    LastModifyTime = DateTime.Now,
                };
                this.SetAutoNetwork(config);
                db.SysConfig.Add(config);
            }

            if (await db.UserInfo.AnyAsync() == false)
            {
                var user = new UserInfo
                {
                    Id = Guid16.NewGuid16().ToString(),
                    Account = "admin",
                    Enable = true,
                    Password = System.Security.MD5.ComputeHashString("123456", false),
                    Name = "administrator",
                    Mobile = "000-0000000",
                    EMail = "iot@company.example",
                    Creater = "System",
                    CreateTime = DateTime.Now,
                    LastModifyTime = DateTime.Now
                };
                db.UserInfo.Add(user);
            }

            if (await db.RoomStruct.AnyAsync() == false)
            {
                var room = new RoomStruct
                {
                    Id = RoomStruct.RootId,
                    CreateTime = DateTime.Now,
                    FullName = "Obdeza",
                    Name = "Obdeza",
                    ParentId = string.Empty,
                    IsRoom = false,
                    LastModifyTime = DateTime.Now,
                };
                db.RoomStruct.Add(room);
            }
            
            await db.SaveChangesAsync();
        }


        private void SetAutoNetwork(SysConfig config)
        {
            var ipMasks = NetworkInterface.GetAllNetworkInterfaces()
                .OrderBy(item => item.OperationalStatus)
                .SelectMany(item => GetIpMasks(item))
                .ToArray();

            if (ipMasks.Length > 0)
            {
                var (address, mask, gateway) = ipMasks.First();
                config.Gateway = gateway.ToString();
                config.SubnetMask = mask.ToString();
                config.StartIP = IpUtil.Next(gateway, true).ToString();
            }
        }

        internal static IEnumerable<(IPAddress address, IPAddress mask, IPAddress gateway)> GetIpMasks(NetworkInterface network)
        {
            var gateways = network.GetIPProperties().GatewayAddresses
                .Select(item => item.Address)
                .Where(item => item.AddressFamily == AddressFamily.InterNetwork);
            var ipMasks = network.GetIPProperties().UnicastAddresses
                .Where(item => item.Address.AddressFamily == AddressFamily.InterNetwork);

            return from gateway in gateways
                   join ipMask in ipMasks on true equals true
                   select new { gateway, ipMask } into a
                   where IpUtil.IsInNetwork(a.ipMask.Address, a.gateway, a.ipMask.IPv4Mask)
                   orderby BinaryPrimitives.ReadInt32BigEndian(a.ipMask.Address.GetAddressBytes())
                   select (a.ipMask.Address, a.ipMask.IPv4Mask, a.gateway);
        }
    }
}
