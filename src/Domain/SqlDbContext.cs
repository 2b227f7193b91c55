/*
 * Defines the Entity Framework Core context that maps devices, houses, announcements, media and
 * log records to database tables and shapes their schema. OnModelCreating first runs three passes
 * over the model. The first lowercases table and column names, the second attaches a DateTime
 * converter to every date property, and the third encrypts two House string columns. It then
 * configures indexes, default values and cascading foreign keys entity by entity. The
 * relationships are declared without navigation properties, so they only produce foreign key
 * constraints and delete cascades in the database. The provider and connection come entirely from
 * the options passed to the constructor.
 */
#nullable disable
using System;
using Microsoft.EntityFrameworkCore;
using Domain.Logs;
using Domain.Models;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Metadata;
using System.Security;

namespace Domain
{
    #nullable enable
    public class SqlDbContext : DbContext
    {
        /// <summary>
        /// Each DbSet also registers its type as an entity in the model, and the DbContext base
        /// assigns these settable properties when the context is constructed.
        /// </summary>
        public DbSet<SysConfig>? SysConfig { get; set; }
        public DbSet<UserInfo>? UserInfo { get; set; }
        public DbSet<RoomStruct>? RoomStruct { get; set; }
        public DbSet<House>? House { get; set; }
        public DbSet<HouseRoom>? HouseRoom { get; set; }
        public DbSet<Fingerprint>? Fingerprint { get; set; }
        public DbSet<Face>? Face { get; set; }
        public DbSet<EntranceMachine>? EntranceMachine { get; set; }
        public DbSet<IndoorMachine>? IndoorMachine { get; set; }
        public DbSet<Card>? Card { get; set; }
        public DbSet<CallingMachine>? CallingMachine { get; set; }
        public DbSet<Announcement>? Announcement { get; set; }
        public DbSet<AnnouncementPublish>? AnnouncementPublish { get; set; }
        public DbSet<AnnouncementIndoorPublish>? AnnouncementIndoorPublish { get; set; }
        public DbSet<HouseEntranceMachine>? HouseEntranceMachine { get; set; }
        public DbSet<LeaveVideo>? LeaveVideo { get; set; }
        public DbSet<UpgradePackage>? UpgradePackage { get; set; }
        public DbSet<AlarmLog>? AlarmLog { get; set; }
        public DbSet<IntercomLog>? IntercomLog { get; set; }
        public DbSet<UnlockLog>? UnlockLog { get; set; }
        public DbSet<IndoorAlarmLog>? IndoorAlarmLog { get; set; }
        public DbSet<RoomEntranceMachine>? RoomEntranceMachine { get; set; }
        public DbSet<Template>? Template { get; set; }
        public DbSet<BackupPackage>? BackupPackage { get; set; }
        public DbSet<DebugLog>? DebugLog { get; set; }
        public DbSet<MediaContent>? MediaContent { get; set; }
        public DbSet<MediaPosition>? MediaPosition { get; set; }
        public DbSet<MediaPositionEqType>? MediaPositionEqType { get; set; }
        public DbSet<MultiChannelAlarm>? MultiChannelAlarm { get; set; }
        public DbSet<AlarmChannel>? AlarmChannel { get; set; }



        /// <summary>
        /// All provider and connection settings come from the options; OnConfiguring is not
        /// overridden, so nothing is added to them here.
        /// </summary>
        public SqlDbContext(DbContextOptions<SqlDbContext> options)
            : base(options)
        {
            
        }

        /// <summary>
        /// Rewrites each table and column name in the model to invariant lower case, e.g. entity
        /// House with property HouseId maps to table house and column houseid. Because
        /// OnModelCreating calls it first, it covers the types and properties found by convention;
        /// anything added to the model after it runs would keep its default name.
        /// </summary>
        private static void UseLowerCastName(ModelBuilder builder)
        {
            foreach (var entity in builder.Model.GetEntityTypes())
            {
                // sqlserver: table name
                entity.SetTableName(entity.GetTableName().ToLowerInvariant());
                foreach (var property in entity.GetProperties())
                {
                    // sqlserver: column name
                    property.SetColumnName(property.GetColumnName().ToLowerInvariant());
                }
            }
        }

        /// <summary>
        /// 读取从数据库拿出来的DateTime时加上kind：一定注意sqlserver的datetime不能使用
        /// 因为显示的时间失去时区后#存储时区的#问题
        /// </summary>
        /// <param name="builder"></param>
        private static void UseDateTimeConverter(ModelBuilder builder)
        {
            // On write, a value of kind Utc is converted to local time before it is stored, while
            // Local and Unspecified values pass through unchanged. On read, a value of kind
            // Unspecified is tagged Local without shifting the clock. Example: in a UTC+8 zone,
            // 02:00 Utc is stored as 10:00 and read back as 10:00 Local, which is the same
            // instant.
            var dateTimeConverter = new ValueConverter<DateTime, DateTime>
            (
                v => v.Kind == System.DateTimeKind.Utc ? v.ToLocalTime() : v,
                v => v.Kind == System.DateTimeKind.Unspecified ? DateTime.SpecifyKind(v, System.DateTimeKind.Local) : v
            );

            foreach (var entityType in builder.Model.GetEntityTypes())
            {
                foreach (var property in entityType.GetProperties())
                {
                    // Nullable DateTime properties get the same non-nullable converter; EF Core
                    // does not pass null into a value converter, so nulls stay null in both
                    // directions.
                    if (property.ClrType == typeof(System.DateTime)
                         || property.ClrType == typeof(System.DateTime?))
                    {
                        property.SetValueConverter(dateTimeConverter);
                    }
                }
            }
        }

        /// <summary>
        /// 对住户地址，身份证号进行加密处理
        /// </summary>
        /// <param name="builder"></param>
        private static void UseDESProtection(ModelBuilder builder)
        {
            // Every write of the two House columns goes through DES.Default.Encrypt and every read
            // through DES.Default.Decrypt. The table therefore holds the converted text, while
            // loaded entities carry the decrypted text.
            var desProtectionConverter = new ValueConverter<string, string>
            (
                v => DES.Default.Encrypt(v),
                v => DES.Default.Decrypt(v)
            );
            builder.Entity<House>().Property(item => item.HouseAdress).HasConversion(desProtectionConverter);
            builder.Entity<House>().Property(item => item.CitizenshipNumber).HasConversion(desProtectionConverter);
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The three model-wide passes run before the per-entity blocks, which then add
            // indexes, defaults and keys on top of them.
            UseLowerCastName(builder);
            UseDateTimeConverter(builder);
            UseDESProtection(builder);

            builder.Entity<SysConfig>(entity =>
            {

                // These database defaults apply when EF leaves the column out of an INSERT:
                // AutoUpgrade becomes true and UpgradePackageProtectDays becomes 2.
                entity.Property(e => e.AutoUpgrade).HasDefaultValue(true);
                entity.Property(e => e.UpgradePackageProtectDays).HasDefaultValue(2);
            });

            builder.Entity<UserInfo>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                // Account is unique, so saving a second user with the same account fails at
                // SaveChanges with a constraint error.
                entity.HasIndex(e => e.Account).IsUnique();
            });

            builder.Entity<RoomStruct>(entity =>
            {
                // Names are unique among nodes sharing a ParentId, so two children of one node
                // cannot share a name, while the same name may appear under different parents.
                // ParentId also gets its own index.
                entity.HasIndex(e => new { e.ParentId, e.Name, }).IsUnique();
                entity.HasIndex(item => item.CreateTime);
                entity.HasIndex(item => item.ParentId);
            });

            builder.Entity<House>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                entity.HasIndex(item => item.Name);
            });
            builder.Entity<HouseRoom>(entity =>
            {
                // A house links to a given room node at most once, and deleting either the House
                // or the RoomStruct removes the link rows by cascade.
                entity.HasIndex(e => new { e.HouseId, e.RoomStructId }).IsUnique();
                entity.HasOne<House>().WithMany().HasForeignKey(item => item.HouseId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<HouseEntranceMachine>(entity =>
            {
                // A house is linked to a given entrance machine at most once; the link disappears
                // when either side is deleted.
                entity.HasIndex(e => new { e.HouseId, e.EntranceMachineId }).IsUnique();
                entity.HasOne<House>().WithMany().HasForeignKey(item => item.HouseId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<EntranceMachine>().WithMany().HasForeignKey(item => item.EntranceMachineId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<EntranceMachine>(entity =>
            {

                // LoginAccount and LocalIp are each unique within this table only. The same IP can
                // still appear in the IndoorMachine or CallingMachine tables, because their unique
                // indexes are separate.
                entity.HasIndex(e => e.LoginAccount).IsUnique();
                entity.HasIndex(e => e.LocalIp).IsUnique();
                entity.HasIndex(item => item.CreateTime);

                // ScreenSaverDelay defaults to 30 when the insert omits it.
                entity.Property(item => item.ScreenSaverDelay).HasDefaultValue(30);

                // Deleting a RoomStruct deletes its entrance machines. The cascade then continues
                // to the HouseEntranceMachine, LeaveVideo and AnnouncementPublish rows that
                // reference those machines.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<RoomEntranceMachine>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                // Rows here are removed together with the room node they reference.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<IndoorMachine>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                entity.HasIndex(e => e.LocalIp).IsUnique();

                // Indoor machines are removed with their room node, and their LocalIp must be
                // unique among indoor machines.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<Fingerprint>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                // Fingerprints, faces and cards belong to a House and are deleted with it.
                entity.HasOne<House>().WithMany().HasForeignKey(item => item.HouseId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<Face>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                entity.HasOne<House>().WithMany().HasForeignKey(item => item.HouseId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<Card>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                // Card Data is unique across all houses, so the same card value cannot be
                // registered twice, even for different houses.
                entity.HasIndex(e => e.Data).IsUnique();

                entity.HasOne<House>().WithMany().HasForeignKey(item => item.HouseId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<CallingMachine>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                entity.HasIndex(e => e.LoginAccount).IsUnique();
                entity.HasIndex(e => e.LocalIp).IsUnique();

                // Calling machines follow the same rules as entrance machines: login account and
                // IP are unique in this table, and rows go when their room node is deleted.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<BackupPackage>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                // Backup packages hang off a room node and are deleted with it.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<LeaveVideo>(entity =>
            {

                // A LeaveVideo row depends on both a room node and an entrance machine, and
                // removing either one deletes it.
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<EntranceMachine>().WithMany().HasForeignKey(item => item.EntranceMachineId).OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<Announcement>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<AnnouncementPublish>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                // Each row records a publication of an announcement to an entrance machine;
                // deleting the announcement or the machine removes it.
                entity.HasOne<Announcement>().WithMany().HasForeignKey(item => item.AnnouncementId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<EntranceMachine>().WithMany().HasForeignKey(item => item.EntranceMachineId).OnDelete(DeleteBehavior.Cascade);

            });
            builder.Entity<AnnouncementIndoorPublish>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);

                // Indoor publications target a room node instead of a machine and are deleted with
                // the announcement or the node.
                entity.HasOne<Announcement>().WithMany().HasForeignKey(item => item.AnnouncementId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);

            });
            // The four log tables only get a CreateTime index, which serves time-range filters and
            // ordering by creation time.
            builder.Entity<AlarmLog>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<IndoorAlarmLog>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<IntercomLog>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<UnlockLog>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<MediaContent>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                // Media content is tied to a MediaPosition through PositionId and is deleted with
                // that position.
                entity.HasOne<MediaPosition>().WithMany().HasForeignKey(item => item.PositionId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<MediaPosition>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
            });
            builder.Entity<MediaPositionEqType>(entity =>
            {
                entity.HasIndex(item => item.CreateTime);
                // Each position has at most one row per EqType. The composite index leads with
                // PositionId, so it also serves lookups by position alone.
                entity.HasIndex(x=>new { x.PositionId, x.EqType }).IsUnique();
                entity.HasOne<MediaPosition>().WithMany().HasForeignKey(item => item.PositionId).OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<MultiChannelAlarm>(entity =>
            {
                // RoomStructId is indexed on its own because it is not the leading column of any
                // other index here.
                entity.HasIndex(item => item.RoomStructId);
                entity.HasIndex(item => item.CreateTime);
                // Num is unique across all multi-channel alarms.
                entity.HasIndex(item => item.Num).IsUnique();

                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            builder.Entity<AlarmChannel>(entity =>
            {
                entity.HasIndex(item => item.RoomStructId);
                // A channel index can appear once per alarm unit. For example, unit 5 may hold
                // channels 0 and 1, but not two rows with channel 1.
                entity.HasIndex(item => new { item.MultiChannelAlarmId, item.ChannelIndex }).IsUnique();

                // Channels are removed with their MultiChannelAlarm or with their RoomStruct,
                // whichever is deleted first.
                entity.HasOne<MultiChannelAlarm>().WithMany().HasForeignKey(item => item.MultiChannelAlarmId).OnDelete(DeleteBehavior.Cascade);
                entity.HasOne<RoomStruct>().WithMany().HasForeignKey(item => item.RoomStructId).OnDelete(DeleteBehavior.Cascade);
            });
            // The base implementation is called last, after all custom configuration.
            base.OnModelCreating(builder);
        }
    }
}
