/*
 * Describes, for Entity Framework Core migrations, the whole relational model of SqlDbContext:
 * each entity's columns, store types, length limits, nullability, keys, indexes, table names and
 * foreign keys. When a new migration is added, the migrations tooling compares this recorded model
 * with the model SqlDbContext builds now, works out the schema changes between them, and then
 * rewrites this class. BuildModel makes two passes over one model builder. The first pass declares
 * each entity's scalar properties, key, indexes and table. The second pass reopens entities by
 * name and attaches relationships with their delete rules. Entities are named by string rather
 * than by CLR type.
 */
using System;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace HostApp.Migrations
{
    /// <summary>
    /// The attribute links this snapshot to SqlDbContext, and the migrations tooling uses that link
    /// to find the baseline for that context. The typeof reference must still resolve if the
    /// context type is renamed or moved.
    /// </summary>
    [DbContext(typeof(SqlDbContext))]
    class SqlDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// The model built here is the baseline that the next migration is diffed against. Removing
        /// or changing a line here would therefore show up in that migration as a column, index,
        /// key or constraint to create, alter or drop, even though the database itself already has
        /// it.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // ProductVersion is only a model annotation. It adds no table, column or constraint,
            // and the schema diff does not depend on it.
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.0");

            // The log entities keep copies of values such as MachineId and MachineName as plain
            // columns. The relationship pass gives them no foreign key, so no cascade ever reaches
            // a log row, and logs remain after the machine or room they name is deleted.
            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    // Every entity in this model is keyed on a string Id limited to 50 characters,
                    // and no value generation is recorded for it. Callers must set Id before
                    // inserting. The column type is fixed as TEXT, so the limit of 50 is kept only
                    // as model metadata and is not part of the column type.
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    // DateTime properties map to TEXT columns throughout this model. Non-nullable
                    // ones such as AlarmTime become NOT NULL columns. The DateTime? ones further
                    // down, such as HandleTime or ExpiredDate, accept NULL.
                    b.Property<DateTime>("AlarmTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("alarmtime");

                    // AlarmType is a plain int in an INTEGER column, and no check constraint is
                    // recorded for it. The range of accepted values is therefore set only by the
                    // code that writes it.
                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("ImageSrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("imagesrc");

                    // IsRequired makes machineid NOT NULL. A string without IsRequired, such as
                    // machinename just below, is nullable in the schema. For example, an alarm log
                    // saved with a null MachineId is rejected by the database, while one with a
                    // null MachineName is stored.
                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machinename");

                    // Every entity here uses a single-column primary key on Id. Composite
                    // uniqueness, where a table needs it, comes only from the unique indexes
                    // declared after the key.
                    b.HasKey("Id");

                    // This non-unique index on CreateTime is repeated on most tables and backs
                    // filters and ordering on createtime. Because it is not unique, many rows may
                    // share the same timestamp.
                    b.HasIndex("CreateTime");

                    // All five log tables start with an underscore, unlike the model tables
                    // further down. Raw SQL has to use these exact names, such as _alarmlog,
                    // rather than the entity names.
                    b.ToTable("_alarmlog");
                });

            // Unlike the other four log entities, DebugLog gets no CreateTime index. Filters or
            // ordering on its createtime have no index to use.
            modelBuilder.Entity("Domain.Logs.DebugLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // FileUri is required and limited to 256 characters in metadata. LogDate is a
                    // separate non-nullable date column, independent of CreateTime, so the two can
                    // hold different values.
                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("fileuri");

                    b.Property<DateTime>("LogDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("logdate");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machinename");

                    b.HasKey("Id");

                    b.ToTable("_debuglog");
                });

            // The room node is recorded only as RoomStructId and RoomStructFullName copies, with
            // no foreign key. The stored full name therefore keeps whatever value was written,
            // even if the node is renamed or deleted later. Its 100-character limit is wider than
            // the 50 allowed on RoomStruct.FullName.
            modelBuilder.Entity("Domain.Logs.IndoorAlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<string>("AlarmMessage")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("alarmmessage");

                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // HandleTime and Handler are both nullable, so an indoor alarm row can be
                    // inserted before either value is known and filled in by a later update.
                    b.Property<DateTime?>("HandleTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("handletime");

                    b.Property<string>("Handler")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("handler");

                    b.Property<string>("RoomStructFullName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(100)
                        .HasColumnName("roomstructfullname");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_indooralarmlog");
                });

            // IntercomLog requires BeginTime and EndTime but leaves UnlockTime nullable. An
            // intercom entry can therefore be stored with no unlock time recorded.
            modelBuilder.Entity("Domain.Logs.IntercomLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("BeginTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("begintime");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<DateTime>("EndTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("endtime");

                    // HouseAddress allows 150 characters and HouseName 30. UnlockLog repeats the
                    // same two limits, so values copied between the two logs fit both.
                    b.Property<string>("HouseAddress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(150)
                        .HasColumnName("houseaddress");

                    b.Property<string>("HouseName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(30)
                        .HasColumnName("housename");

                    b.Property<string>("ImageSrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("imagesrc");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machinename");

                    b.Property<DateTime?>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_intercomlog");
                });

            // UnlockLog has two temperature-related properties whose names and columns cross over.
            // Temperature maps to temperature2, and __Temperature__ maps to temperature. Its
            // remaining copied columns, such as HouseId and CardNo, have no foreign keys, like the
            // other logs.
            modelBuilder.Entity("Domain.Logs.UnlockLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    // CardNo is an optional copy with no index and no link to the card table.
                    // Lookups of unlock rows by card number have no index to use.
                    b.Property<string>("CardNo")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("cardno");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("HouseAddress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(150)
                        .HasColumnName("houseaddress");

                    b.Property<string>("HouseId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.Property<string>("HouseName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(30)
                        .HasColumnName("housename");

                    b.Property<string>("ImageSrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("imagesrc");

                    // IsIn is bool? in an INTEGER column, so a row can hold true, false or NULL.
                    // Code that reads it has to handle all three.
                    b.Property<bool?>("IsIn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isin");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("machinename");

                    // Similarity and Temperature are double? values in REAL columns, and both may
                    // be NULL when an unlock records no such reading.
                    b.Property<double?>("Similarity")
                        .HasColumnType("REAL")
                        .HasColumnName("similarity");

                    // The Temperature property maps to the column temperature2, not temperature.
                    // The column named temperature belongs to __Temperature__ below. Raw SQL that
                    // reads temperature gets that decimal value held as TEXT, not this double.
                    b.Property<double?>("Temperature")
                        .HasColumnType("REAL")
                        .HasColumnName("temperature2");

                    // UnlockTime here is non-nullable, while the UnlockTime on IntercomLog is
                    // nullable. Code that moves values between the two must decide what to write
                    // when the intercom value is NULL.
                    b.Property<DateTime>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    b.Property<int>("UnlockType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("unlocktype");

                    // __Temperature__ is a decimal? stored in a TEXT column named temperature, so
                    // the database holds its text form. It is separate from the Temperature
                    // property, which maps to temperature2, and the two columns are written
                    // independently.
                    b.Property<decimal?>("__Temperature__")
                        .HasColumnType("TEXT")
                        .HasColumnName("temperature");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

            // An AlarmChannel ties one channel number to a room node and, optionally, to a
            // MultiChannelAlarm. MultiChannelAlarmId has no IsRequired and may be NULL, while
            // RoomStructId must be set.
            modelBuilder.Entity("Domain.Models.AlarmChannel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<int>("ChannelIndex")
                        .HasColumnType("INTEGER")
                        .HasColumnName("channelindex");

                    b.Property<string>("MultiChannelAlarmId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("multichannelalarmid");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    // This index on RoomStructId supports finding channels by room node. It
                    // matches the foreign key the relationship pass declares on the same column.
                    b.HasIndex("RoomStructId");

                    // Each (MultiChannelAlarmId, ChannelIndex) pair may appear only once. For
                    // example, inserting ChannelIndex 3 twice for the same MultiChannelAlarmId
                    // fails at SaveChanges with a unique-constraint error, while channel 3 under
                    // two different MultiChannelAlarm rows is accepted.
                    b.HasIndex("MultiChannelAlarmId", "ChannelIndex")
                        .IsUnique();

                    b.ToTable("alarmchannel");
                });

            // Title and TextContent are both required, with limits of 50 and 250 characters. Where
            // an announcement is published is kept in the two publish entities below, not on this
            // row.
            modelBuilder.Entity("Domain.Models.Announcement", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("TextContent")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(250)
                        .HasColumnName("textcontent");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("title");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("announcement");
                });

            // Each row links an Announcement to a RoomStruct and has its own Id and CreateTime. No
            // unique index is recorded on (AnnouncementId, RoomStructId), so the schema accepts
            // the same pair twice.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("announcementid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    // There are separate single-column indexes on AnnouncementId and RoomStructId,
                    // so lookups from either side have an index. These columns are the two foreign
                    // keys declared in the relationship pass.
                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

            // This entity links an Announcement to an EntranceMachine in the same way
            // AnnouncementIndoorPublish links it to a room node. Again, no unique index covers the
            // pair.
            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("announcementid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("entrancemachineid");

                    b.HasKey("Id");

                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("EntranceMachineId");

                    b.ToTable("announcementpublish");
                });

            // Among the foreign keys to RoomStruct in this model, this is the only RoomStructId
            // without IsRequired. A package with no room node stores NULL here, and deleting any
            // room node leaves it alone.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("fileuri");

                    b.Property<string>("RoomStructId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("backuppackage");
                });

            // CallingMachine requires LocalIp, LoginAccount, LoginPassword, Name and RoomStructId.
            // The two version strings allow up to 300 characters and may be NULL.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // IsOnline is a non-nullable stored bool. It holds whatever value was last
                    // saved, and an insert that never sets it writes false, since no default is
                    // recorded.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("localip");

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("loginaccount");

                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("loginpassword");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("softwareversion");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Uniqueness is per table. The same LocalIp may exist in callingmachine,
                    // entrancemachine and indoormachine at once, because each table has its own
                    // unique index and no index spans tables.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    // LoginAccount is unique within callingmachine. A second machine saved with an
                    // existing account fails at SaveChanges, whatever its other values are.
                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

            // A Card belongs to exactly one House through the required HouseId. It is deleted
            // along with that house by the cascade declared in the relationship pass.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<int>("AlgMode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("algmode");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // Data is required and unique across the whole card table, by the index below.
                    // So one value cannot be stored for two houses, or twice for the same house,
                    // and a second insert fails at SaveChanges.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("data");

                    // ExpiredDate is nullable. NULL stores a card that has no expiry date in its
                    // row.
                    b.Property<DateTime?>("ExpiredDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("expireddate");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("Data")
                        .IsUnique();

                    b.HasIndex("HouseId");

                    b.ToTable("card");
                });

            // EntranceMachine carries both the login and identity columns shared with
            // CallingMachine and a large set of per-device settings. Each setting column is read
            // and written as a single value on the row.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<int>("Bell")
                        .HasColumnType("INTEGER")
                        .HasColumnName("bell");

                    b.Property<string>("Code")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("code");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // IntercomLoginToken allows up to 500 characters, the longest limit on this
                    // entity. IntercomUserId is capped at 50. Both are nullable.
                    b.Property<string>("IntercomLoginToken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500)
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("intercomuserid");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("localip");

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("loginaccount");

                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("loginpassword");

                    // MachineType, MediaDay, MediaNight, RestartTime and Volume are plain
                    // non-nullable ints with no recorded default or range. An insert that leaves
                    // them unset writes 0.
                    b.Property<int>("MachineType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("machinetype");

                    b.Property<int>("MediaDay")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mediaday");

                    b.Property<int>("MediaNight")
                        .HasColumnType("INTEGER")
                        .HasColumnName("medianight");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    // NightStartHour and NightEndHour are plain ints with no recorded range or
                    // ordering constraint. Nothing in the schema stops a start hour that is
                    // greater than the end hour, or values outside any expected span.
                    b.Property<int>("NightEndHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightendhour");

                    b.Property<int>("NightStartHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightstarthour");

                    b.Property<string>("Num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("num");

                    b.Property<int>("RestartTime")
                        .HasColumnType("INTEGER")
                        .HasColumnName("restarttime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    // With HasDefaultValue(30) and ValueGeneratedOnAdd, EF Core leaves the column
                    // out of an insert when the property still holds the CLR default, and the
                    // database writes 30. For example, a new machine saved with ScreenSaverDelay 0
                    // is stored as 30. A later update can still set it to 0.
                    b.Property<int>("ScreenSaverDelay")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(30)
                        .HasColumnName("screensaverdelay");

                    // SharePwd and SystemPwd are nullable and limited to 6 characters in metadata.
                    // Because the column type stays TEXT, the limit is not part of the column
                    // type.
                    b.Property<string>("SharePwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6)
                        .HasColumnName("sharepwd");

                    b.Property<string>("SoftwareVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("softwareversion");

                    b.Property<int>("SwitchingTimeoutAlarmDelay")
                        .HasColumnType("INTEGER")
                        .HasColumnName("switchingtimeoutalarmdelay");

                    b.Property<string>("SystemPwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6)
                        .HasColumnName("systempwd");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("type");

                    // Each Use flag is a non-nullable bool in an INTEGER column with no recorded
                    // default. Every row therefore holds an explicit value, and an insert writes
                    // false for any flag the caller never set.
                    b.Property<bool>("UseIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercom");

                    b.Property<bool>("UseIntercomSip")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercomsip");

                    b.Property<bool>("UseScreenSaver")
                        .HasColumnType("INTEGER")
                        .HasColumnName("usescreensaver");

                    b.Property<bool>("UseSwitchingTimeoutAlarm")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useswitchingtimeoutalarm");

                    b.Property<bool>("UseTamperAlarm")
                        .HasColumnType("INTEGER")
                        .HasColumnName("usetamperalarm");

                    b.Property<bool>("UseUnlockByBluetooth")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useunlockbybluetooth");

                    b.Property<bool>("UseUnlockByNoValidate")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useunlockbynovalidate");

                    b.Property<bool>("UseUnlockByPassword")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useunlockbypassword");

                    b.Property<int>("Volume")
                        .HasColumnType("INTEGER")
                        .HasColumnName("volume");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // LocalIp and LoginAccount are each unique within entrancemachine. Either
                    // duplicate fails at SaveChanges independently of the other.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

            // Face rows belong to one House through the required HouseId and are removed with it
            // by cascade.
            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // Data is required, and unlike most strings here it has no maximum length
                    // recorded, so its size is bounded only by the store.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    // ExpiredData is nullable, so a face row can be stored without any value in
                    // this column.
                    b.Property<DateTime?>("ExpiredData")
                        .HasColumnType("TEXT")
                        .HasColumnName("expireddata");

                    // FaceId is a uint in an INTEGER column. It has no index and no uniqueness, so
                    // two rows may hold the same FaceId, and lookups by it have no index to use.
                    b.Property<uint>("FaceId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("faceid");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("face");
                });

            // Fingerprint mirrors Face in structure, but its Data is capped at 1000 characters in
            // metadata. It also belongs to exactly one House through a required HouseId.
            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(1000)
                        .HasColumnName("data");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("fingerprint");
                });

            // House combines identity details, cloud and intercom settings in one row. Cards,
            // faces, fingerprints and the two link entities depend on it through cascading foreign
            // keys.
            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<int>("AuditState")
                        .HasColumnType("INTEGER")
                        .HasColumnName("auditstate");

                    // BirthDay is a non-nullable DateTime, so every house row must hold a date
                    // value in this column.
                    b.Property<DateTime>("BirthDay")
                        .HasColumnType("TEXT")
                        .HasColumnName("birthday");

                    // CitizenshipImageBase64 is nullable and has no length limit recorded. Queries
                    // that load whole House entities bring this column along, however large it is.
                    b.Property<string>("CitizenshipImageBase64")
                        .HasColumnType("TEXT")
                        .HasColumnName("citizenshipimagebase64");

                    b.Property<string>("CitizenshipNumber")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("citizenshipnumber");

                    b.Property<string>("CloudAccount")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("cloudaccount");

                    b.Property<bool>("CloudEnable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("cloudenable");

                    b.Property<string>("CloudId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("cloudid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // ElevatorScope, Gender, HouseType, IdentityType and AuditState are plain
                    // non-nullable ints with no recorded range or default. An unset value is
                    // written as 0.
                    b.Property<int>("ElevatorScope")
                        .HasColumnType("INTEGER")
                        .HasColumnName("elevatorscope");

                    b.Property<int>("Gender")
                        .HasColumnType("INTEGER")
                        .HasColumnName("gender");

                    b.Property<string>("HouseAdress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseadress");

                    b.Property<int>("HouseType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("housetype");

                    b.Property<int>("IdentityType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("identitytype");

                    b.Property<string>("IntercomLoginToken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500)
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("intercomuserid");

                    b.Property<string>("Interviewed")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("interviewed");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // Name is required and limited to 10 characters in metadata. The index below
                    // on Name is not unique, so two houses may share a name.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(10)
                        .HasColumnName("name");

                    b.Property<string>("Nation")
                        .HasColumnType("TEXT")
                        .HasMaxLength(10)
                        .HasColumnName("nation");

                    // OtherIntercomsJson is an optional string capped at 1000 characters. The
                    // schema treats it as plain text and does not check its contents.
                    b.Property<string>("OtherIntercomsJson")
                        .HasColumnType("TEXT")
                        .HasMaxLength(1000)
                        .HasColumnName("otherintercomsjson");

                    b.Property<string>("Telephone")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("telephone");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("Name");

                    b.ToTable("house");
                });

            // Each row links a House to an EntranceMachine. The unique (HouseId,
            // EntranceMachineId) index lets each pair appear once. Because HouseId leads that
            // index, it also serves lookups by house, while the separate EntranceMachineId index
            // serves lookups by machine.
            modelBuilder.Entity("Domain.Models.HouseEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("entrancemachineid");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.HasKey("Id");

                    b.HasIndex("EntranceMachineId");

                    // A second link for the same house and entrance machine fails at SaveChanges.
                    // Callers adding links must check first or handle the unique-constraint error.
                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

            // Each row links a House to a RoomStruct. The unique (HouseId, RoomStructId) index
            // stops duplicate pairs and serves lookups by house, and the RoomStructId index serves
            // lookups by room node.
            modelBuilder.Entity("Domain.Models.HouseRoom", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("houseid");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("RoomStructId");

                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

            // Unlike CallingMachine and EntranceMachine, IndoorMachine has no login columns, and
            // only LocalIp is unique. MacAddress and Num are optional and have no index.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // IsMaster is a plain bool. Nothing in the schema limits how many indoor
                    // machines under one room node have it set to true.
                    b.Property<bool>("IsMaster")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ismaster");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("localip");

                    b.Property<string>("MacAddress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("macaddress");

                    b.Property<string>("Num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("num");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("softwareversion");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("indoormachine");
                });

            // LeaveVideo needs both an EntranceMachineId and a RoomStructId. Each has its own
            // index and its own cascading foreign key, so deleting either the machine or the room
            // node removes the video row.
            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("entrancemachineid");

                    b.Property<DateTime>("LeaveTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("leavetime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    // VideoUrl is required and limited to 256 characters in metadata. LeaveTime is
                    // a separate non-nullable date, independent of CreateTime.
                    b.Property<string>("VideoUrl")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("videourl");

                    b.HasKey("Id");

                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("RoomStructId");

                    b.ToTable("leavevideo");
                });

            // Most columns here use a mac_ prefix, but createtime, lastmodifytime, expirationtime
            // and publishtime do not, and the table is named mediaaffichecontent. Raw SQL must use
            // these column names, not the property names.
            modelBuilder.Entity("Domain.Models.MediaContent", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mac_id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // ExpirationTime and PublishTime are nullable, so content can be stored before
                    // it has either time.
                    b.Property<DateTime?>("ExpirationTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("expirationtime");

                    b.Property<int>("FitDegree")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mac_fitdegree");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<int>("MediaType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mac_mediatype");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mac_name");

                    // PositionId is optional. Content with NULL here belongs to no MediaPosition
                    // and is not affected when a position is deleted, while content pointing at a
                    // position is removed with it.
                    b.Property<string>("PositionId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mac_positionid");

                    b.Property<DateTime?>("PublishTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("publishtime");

                    b.Property<string>("Remarks")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mac_remarks");

                    b.Property<string>("ResourceMd5")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mac_resourcemd5");

                    b.Property<string>("ResourceUrl")
                        .HasColumnType("TEXT")
                        .HasMaxLength(200)
                        .HasColumnName("mac_resourceurl");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("PositionId");

                    b.ToTable("mediaaffichecontent");
                });

            // Columns use an mp_ prefix, except createtime, lastmodifytime and enable. X, Y, Width
            // and Height are plain ints with no recorded range.
            modelBuilder.Entity("Domain.Models.MediaPosition", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mp_id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("enable");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mp_height");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mp_name");

                    b.Property<string>("Remarks")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mp_remarks");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mp_width");

                    b.Property<int>("X")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mp_x");

                    b.Property<int>("Y")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mp_y");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("mediaposition");
                });

            // Columns use an mpe_ prefix, except createtime and lastmodifytime. PositionId and
            // EqType are both optional strings.
            modelBuilder.Entity("Domain.Models.MediaPositionEqType", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mpe_id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EqType")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mpe_eqtype");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("PositionId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("mpe_positionid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Each (PositionId, EqType) pair with both values set may appear only once.
                    // For example, storing the same EqType twice under one PositionId fails at
                    // SaveChanges.
                    b.HasIndex("PositionId", "EqType")
                        .IsUnique();

                    b.ToTable("mediapositioneqtype");
                });

            // MultiChannelAlarm is placed under a required room node. Its LocalIp is required, but
            // unlike the machine tables it has no index, so two rows may share an address.
            modelBuilder.Entity("Domain.Models.MultiChannelAlarm", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<int>("Channels")
                        .HasColumnType("INTEGER")
                        .HasColumnName("channels");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("localip");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    b.Property<string>("Num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("num");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Num is unique within multichannelalarm, so two alarms with the same Num fail
                    // at SaveChanges. Num itself is not required.
                    b.HasIndex("Num")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("multichannelalarm");
                });

            // RoomEntranceMachine holds a subset of EntranceMachine's columns, with no login
            // columns and no unique index. A required LocalIp may therefore repeat across rows.
            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("code");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("IntercomLoginToken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500)
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("intercomuserid");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("localip");

                    // Name is optional here, while it is required on EntranceMachine. Code that
                    // copies between the two has to handle a NULL name.
                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    b.Property<int>("NightEndHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightendhour");

                    b.Property<int>("NightStartHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightstarthour");

                    b.Property<string>("Num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("num");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("softwareversion");

                    b.Property<bool>("UseIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercom");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("roomentrancemachine");
                });

            // RoomStruct nodes point to a parent through a required ParentId. The relationship
            // pass declares no foreign key on ParentId, so the schema does not check that the
            // parent row exists.
            modelBuilder.Entity("Domain.Models.RoomStruct", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("FullName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("fullname");

                    b.Property<bool>("IsRoom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isroom");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // LicenseCode, NickName and UnlockPassword are optional, capped at 20, 20 and
                    // 40 characters in metadata. Name is required and capped at 20.
                    b.Property<string>("LicenseCode")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20)
                        .HasColumnName("licensecode");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(20)
                        .HasColumnName("name");

                    b.Property<string>("NickName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20)
                        .HasColumnName("nickname");

                    b.Property<string>("ParentId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("parentid");

                    b.Property<string>("UnlockPassword")
                        .HasColumnType("TEXT")
                        .HasMaxLength(40)
                        .HasColumnName("unlockpassword");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("ParentId");

                    // Sibling names must be distinct. Two children named A under the same ParentId
                    // fail at SaveChanges, while A under two different parents is accepted. The
                    // single-column ParentId index above serves lookups of children.
                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

            // SysConfig lives in t_sys_config and has no index besides its key. Nothing in the
            // schema limits the table to a single row.
            modelBuilder.Entity("Domain.Models.SysConfig", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(120)
                        .HasColumnName("address");

                    // AutoUpgrade has a database default of true, with ValueGeneratedOnAdd. On
                    // insert, EF Core leaves out a property still at its CLR default, so saving a
                    // new row with AutoUpgrade false stores true. Setting false takes a later
                    // update.
                    b.Property<bool>("AutoUpgrade")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(true)
                        .HasColumnName("autoupgrade");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Dns")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("dns");

                    b.Property<int>("FaceScheme")
                        .HasColumnType("INTEGER")
                        .HasColumnName("facescheme");

                    b.Property<string>("Gateway")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("gateway");

                    b.Property<bool>("IsReportPolice")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isreportpolice");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // LogsRetainDays and FaceScheme have no recorded default, so a new row saved
                    // without setting them writes 0.
                    b.Property<int>("LogsRetainDays")
                        .HasColumnType("INTEGER")
                        .HasColumnName("logsretaindays");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    b.Property<string>("RemoteCommunityId")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("remotecommunityid");

                    b.Property<string>("RemoteCommunityName")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("remotecommunityname");

                    b.Property<string>("RemoteIntercomUserIdFormat")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("remoteintercomuseridformat");

                    b.Property<string>("RemoteIotAuthorization")
                        .HasColumnType("TEXT")
                        .HasMaxLength(200)
                        .HasColumnName("remoteiotauthorization");

                    // SkipIPRanges has no length limit recorded and is nullable. The schema keeps
                    // it as plain text and does not check its format.
                    b.Property<string>("SkipIPRanges")
                        .HasColumnType("TEXT")
                        .HasColumnName("skipipranges");

                    b.Property<string>("StartIP")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("startip");

                    b.Property<string>("SubnetMask")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("subnetmask");

                    b.Property<string>("Tel")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("tel");

                    // UpgradePackageProtectDays defaults to 2 in the database. A new row saved
                    // with 0, the CLR default, has the column left out of the insert and is stored
                    // as 2.
                    b.Property<int>("UpgradePackageProtectDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(2)
                        .HasColumnName("upgradepackageprotectdays");

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useremoteintercom");

                    // The __CurrentIp__ property maps to the plain column currentip. Raw SQL uses
                    // currentip, and EF queries use the property name.
                    b.Property<string>("__CurrentIp__")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("currentip");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

            // Template allows 300 characters for FileUri, more than the 256 on the DebugLog and
            // BackupPackage FileUri columns. It has no index besides its key.
            modelBuilder.Entity("Domain.Models.Template", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(300)
                        .HasColumnName("fileuri");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("name");

                    b.HasKey("Id");

                    b.ToTable("template");
                });

            // UpgradePackage has no index besides its key. No uniqueness is recorded on
            // PackageName or VersionCode, so the schema accepts two rows for the same package and
            // version.
            modelBuilder.Entity("Domain.Models.UpgradePackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // EffectTime is nullable, so a package row can be stored without any effect
                    // time.
                    b.Property<DateTime?>("EffectTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("effecttime");

                    b.Property<string>("FileMd5")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("filemd5");

                    b.Property<string>("FileUrl")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(256)
                        .HasColumnName("fileurl");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("PackageName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("packagename");

                    b.Property<int>("VersionCode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("versioncode");

                    b.Property<string>("VersionName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("versionname");

                    b.HasKey("Id");

                    b.ToTable("upgradepackage");
                });

            // Columns use a u_ prefix, except createtime and lastmodifytime, and the table is
            // t_sys_userinfo. Account is required and limited to 15 characters in metadata.
            modelBuilder.Entity("Domain.Models.UserInfo", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("u_id");

                    b.Property<string>("Account")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasMaxLength(15)
                        .HasColumnName("u_account");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Creater")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("u_creater");

                    b.Property<string>("EMail")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("u_email");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("u_enable");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("Mobile")
                        .HasColumnType("TEXT")
                        .HasMaxLength(15)
                        .HasColumnName("u_mobile");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20)
                        .HasColumnName("u_name");

                    b.Property<string>("Password")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50)
                        .HasColumnName("u_password");

                    b.HasKey("Id");

                    // Account is unique across all users, so creating a second user with an
                    // existing account fails at SaveChanges.
                    b.HasIndex("Account")
                        .IsUnique();

                    b.HasIndex("CreateTime");

                    b.ToTable("t_sys_userinfo");
                });

            // This is the second pass. Calling Entity with a name already used above reopens the
            // same entity type and adds only relationships. Each HasOne passes null as the
            // navigation and WithMany names none, so the foreign keys exist without navigation
            // properties being recorded here.
            modelBuilder.Entity("Domain.Models.AlarmChannel", b =>
                {
                    // This relationship has no IsRequired, yet it still cascades. Deleting a
                    // MultiChannelAlarm deletes its AlarmChannel rows, while a channel whose
                    // MultiChannelAlarmId is NULL belongs to no alarm.
                    b.HasOne("Domain.Models.MultiChannelAlarm", null)
                        .WithMany()
                        .HasForeignKey("MultiChannelAlarmId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a RoomStruct deletes its channels directly. It can also reach
                    // channels through a MultiChannelAlarm under that node, which is deleted by
                    // its own cascade and then cascades again through the relationship above.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    // Deleting an Announcement removes its rows here and its rows in
                    // AnnouncementPublish. Deleting a room node removes only this entity's rows
                    // for that node.
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting an EntranceMachine removes its AnnouncementPublish rows, and
                    // through the relationships further down also its HouseEntranceMachine and
                    // LeaveVideo rows.
                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    // This is an optional cascade. Deleting a room node deletes the backup
                    // packages pointing at it, and packages with a NULL RoomStructId remain.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    // CallingMachine rows require a room node and are deleted with it.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    // Cards, faces and fingerprints all cascade from House. Deleting one house
                    // deletes all three kinds of rows for it, together with its
                    // HouseEntranceMachine and HouseRoom links.
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    // EntranceMachine cascades from RoomStruct, so deleting a room node chains on.
                    // Its entrance machines are deleted, and with them their AnnouncementPublish,
                    // HouseEntranceMachine and LeaveVideo rows.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.HouseEntranceMachine", b =>
                {
                    // Deleting either the entrance machine or the house removes the link row. The
                    // House and EntranceMachine rows themselves are never deleted through this
                    // entity.
                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.HouseRoom", b =>
                {
                    // Deleting either the house or the room node removes the HouseRoom link. The
                    // other side stays in place.
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    // IndoorMachine rows require a room node and are deleted with it.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
                    // A LeaveVideo row can be reached by two cascade paths from one room node
                    // delete. One is direct, through RoomStructId. The other runs through an
                    // EntranceMachine under that node, which is deleted and then cascades through
                    // EntranceMachineId.
                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.MediaContent", b =>
                {
                    // This is an optional cascade. Deleting a MediaPosition deletes content
                    // pointing at it, and content with a NULL PositionId remains.
                    b.HasOne("Domain.Models.MediaPosition", null)
                        .WithMany()
                        .HasForeignKey("PositionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.MediaPositionEqType", b =>
                {
                    // This is an optional cascade. Deleting a MediaPosition deletes its
                    // equipment-type rows, and rows with a NULL PositionId remain.
                    b.HasOne("Domain.Models.MediaPosition", null)
                        .WithMany()
                        .HasForeignKey("PositionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.MultiChannelAlarm", b =>
                {
                    // Deleting a room node deletes its MultiChannelAlarm rows, and each of those
                    // cascades on to its AlarmChannel rows.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    // RoomEntranceMachine rows require a room node and are deleted with it. This
                    // is the last relationship in the second pass.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
        }
    }
}
