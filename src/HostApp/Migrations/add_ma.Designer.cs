/*
 * Describes the complete database model as it stands once add_ma has been applied. It covers every
 * entity's column names, SQLite column types, length limits, keys and indexes, followed by the
 * foreign keys between entities. Entities are named by string rather than by CLR type, so the
 * description does not follow later changes to the domain classes. A first pass declares every
 * entity's columns, and a second pass at the end attaches relationships that refer back to those
 * entities. The MultiChannelAlarm and AlarmChannel parts match the tables, keys and indexes that
 * Up creates.
 */
using System;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace HostApp.Migrations
{
    [DbContext(typeof(SqlDbContext))]
    [Migration("20210728020156_add_ma")]
    partial class add_ma
    {
        /// <summary>
        /// EF Core reads this model as the migration's TargetModel. Changing it alters what the
        /// tooling believes the schema to be after add_ma, without touching the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core version that produced the model. It is metadata only and creates
            // no schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.0");

            // Log entities map to tables with a leading underscore and declare no foreign keys.
            // Their machine and node references are plain strings that the database does not
            // check, so log rows survive deletion of the things they mention.
            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    // Every entity uses a text key capped at 50 in the model. SQLite does not
                    // enforce declared lengths, so the limits act as model metadata rather than
                    // storage checks.
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // AlarmTime and CreateTime are separate required DateTime columns stored as
                    // TEXT. Only CreateTime is indexed, so range queries on alarmtime scan the
                    // table.
                    b.Property<DateTime>("AlarmTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("alarmtime");

                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // ImageSrc is optional and capped at 256 in the model, the limit shared by the
                    // other log image paths.
                    b.Property<string>("ImageSrc")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("imagesrc");

                    // MachineId is required, so a row without it fails the NOT NULL check on save.
                    // MachineName beside it may be null.
                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machinename");

                    b.HasKey("Id");

                    // The CreateTime index serves ordering and range filters by creation time.
                    b.HasIndex("CreateTime");

                    b.ToTable("_alarmlog");
                });

            // DebugLog is the only log entity here without a CreateTime index.
            modelBuilder.Entity("Domain.Logs.DebugLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // FileUri is required, unlike the optional image paths of the other logs.
                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("fileuri");

                    // LogDate is a required DateTime kept apart from CreateTime. Both are stored
                    // as TEXT, and neither is indexed in this entity.
                    b.Property<DateTime>("LogDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("logdate");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machinename");

                    b.HasKey("Id");

                    b.ToTable("_debuglog");
                });

            // Names a building node by RoomStructId and RoomStructFullName, both required, but
            // declares no relationship to RoomStruct. Deleting the node leaves these rows, with
            // their stored full name, in place.
            modelBuilder.Entity("Domain.Logs.IndoorAlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("AlarmMessage")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("alarmmessage");

                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // HandleTime and Handler are both nullable, so a row can be stored with
                    // neither set. Nothing in the schema forces them to be filled together.
                    b.Property<DateTime?>("HandleTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("handletime");

                    b.Property<string>("Handler")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("handler");

                    // RoomStructFullName is required and capped at 100 in the model.
                    b.Property<string>("RoomStructFullName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructfullname");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_indooralarmlog");
                });

            // BeginTime, EndTime and CreateTime are required, while UnlockTime is nullable, so a
            // row can be stored with no unlocktime at all.
            modelBuilder.Entity("Domain.Logs.IntercomLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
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

                    // HouseAddress allows 150 characters and HouseName 30, the same limits
                    // UnlockLog declares for its columns of these names.
                    b.Property<string>("HouseAddress")
                        .HasMaxLength(150)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseaddress");

                    b.Property<string>("HouseName")
                        .HasMaxLength(30)
                        .HasColumnType("TEXT")
                        .HasColumnName("housename");

                    b.Property<string>("ImageSrc")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("imagesrc");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machinename");

                    b.Property<DateTime?>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_intercomlog");
                });

            // UnlockLog has the most optional columns of the log entities. Only MachineId, the
            // times and UnlockType must be present.
            modelBuilder.Entity("Domain.Logs.UnlockLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("CardNo")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("cardno");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("HouseAddress")
                        .HasMaxLength(150)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseaddress");

                    b.Property<string>("HouseId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseid");

                    b.Property<string>("HouseName")
                        .HasMaxLength(30)
                        .HasColumnType("TEXT")
                        .HasColumnName("housename");

                    b.Property<string>("ImageSrc")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("imagesrc");

                    // IsIn is a nullable bool stored as INTEGER, so the column holds 1, 0 or null.
                    b.Property<bool?>("IsIn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isin");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machineid");

                    b.Property<string>("MachineName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("machinename");

                    // Similarity is a nullable double stored as REAL.
                    b.Property<double?>("Similarity")
                        .HasColumnType("REAL")
                        .HasColumnName("similarity");

                    // The Temperature property maps to column temperature2, not to temperature.
                    // Code that reads the table by column name must use this pairing.
                    b.Property<double?>("Temperature")
                        .HasColumnType("REAL")
                        .HasColumnName("temperature2");

                    b.Property<DateTime>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    // UnlockType is a required int; the schema places no range on it.
                    b.Property<int>("UnlockType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("unlocktype");

                    // Column temperature belongs to the __Temperature__ property, a nullable
                    // decimal that the SQLite provider keeps as TEXT.
                    b.Property<decimal?>("__Temperature__")
                        .HasColumnType("TEXT")
                        .HasColumnName("temperature");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

            // Matches the alarmchannel table created in Up. Its link to RoomStruct is attached in
            // the relationship pass near the end.
            modelBuilder.Entity("Domain.Models.AlarmChannel", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<int>("ChannelIndex")
                        .HasColumnType("INTEGER")
                        .HasColumnName("channelindex");

                    // MultiChannelAlarmId is optional and capped at 50. The model declares no
                    // relationship for it, so EF Core treats it as a plain string.
                    b.Property<string>("MultiChannelAlarmId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("multichannelalarmid");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    // A separate RoomStructId index is needed because the composite index below
                    // leads with MultiChannelAlarmId.
                    b.HasIndex("RoomStructId");

                    // Within one alarm unit each channel index appears once, so a second (A, 1)
                    // fails on save. Rows with a null unit id never collide in SQLite.
                    b.HasIndex("MultiChannelAlarmId", "ChannelIndex")
                        .IsUnique();

                    b.ToTable("alarmchannel");
                });

            // Announcements reach building nodes through AnnouncementIndoorPublish and entrance
            // machines through AnnouncementPublish, both of which cascade from here.
            modelBuilder.Entity("Domain.Models.Announcement", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // TextContent is required and capped at 250 in the model; Title is required
                    // and capped at 50.
                    b.Property<string>("TextContent")
                        .IsRequired()
                        .HasMaxLength(250)
                        .HasColumnType("TEXT")
                        .HasColumnName("textcontent");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("title");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("announcement");
                });

            // Holds one row per announcement sent to a building node. Both keys are required and
            // cascade, so deleting either side removes the row. No unique index covers the pair,
            // so the same link can be stored twice.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("announcementid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    // Each foreign key column has its own index, which also serves the cascade
                    // from its principal.
                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

            // Works like AnnouncementIndoorPublish but targets an entrance machine. Again nothing
            // stops the same announcement being linked to the same machine more than once.
            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("announcementid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("entrancemachineid");

                    b.HasKey("Id");

                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("EntranceMachineId");

                    b.ToTable("announcementpublish");
                });

            // BackupPackage rows may have no building node. A package tied to a node is removed
            // with that node; one with null RoomStructId is never touched by that cascade.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // FileUri is required and capped at 256 in the model.
                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("fileuri");

                    b.Property<string>("RoomStructId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("backuppackage");
                });

            // CallingMachine is a device tied to a required building node. LocalIp and
            // LoginAccount are each unique, but only within this table, so another device table
            // may hold the same value.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    // KernelVersion and SoftwareVersion allow 300 characters and may be null, the
                    // same as in the other device entities.
                    b.Property<string>("KernelVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("localip");

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("loginaccount");

                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("loginpassword");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("softwareversion");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // A second calling machine with an existing LocalIp fails on save, and the
                    // LoginAccount index below does the same for accounts.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    // Serves finding machines by node and the cascade delete from RoomStruct.
                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

            // Each card belongs to one required house and is deleted with it.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int>("AlgMode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("algmode");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // Data is required and, through the unique index below, can appear once across
                    // all houses. Registering the same data for a second house fails.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    // ExpiredDate is a nullable DateTime, so a card row can carry no expiry value.
                    b.Property<DateTime?>("ExpiredDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("expireddate");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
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

            // EntranceMachine is the widest device entity, holding network identity, login,
            // intercom, media, night-hour and feature-switch settings in one row per machine.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Bell, Volume, MediaDay, MediaNight and RestartTime are required ints with no
                    // range set by the schema.
                    b.Property<int>("Bell")
                        .HasColumnType("INTEGER")
                        .HasColumnName("bell");

                    b.Property<string>("Code")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("code");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // IntercomLoginToken allows up to 500 characters, the same limit House and
                    // RoomEntranceMachine use.
                    b.Property<string>("IntercomLoginToken")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomuserid");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("localip");

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("loginaccount");

                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("loginpassword");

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
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    // NightStartHour and NightEndHour are plain required ints; no check constraint
                    // keeps them within a range.
                    b.Property<int>("NightEndHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightendhour");

                    b.Property<int>("NightStartHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightstarthour");

                    // Num is optional and has no index here, so several machines may share a
                    // value.
                    b.Property<string>("Num")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("num");

                    b.Property<int>("RestartTime")
                        .HasColumnType("INTEGER")
                        .HasColumnName("restarttime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    // SharePwd and SystemPwd are capped at 6 in the model and may be null.
                    b.Property<string>("SharePwd")
                        .HasMaxLength(6)
                        .HasColumnType("TEXT")
                        .HasColumnName("sharepwd");

                    b.Property<string>("SoftwareVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("softwareversion");

                    b.Property<int>("SwitchingTimeoutAlarmDelay")
                        .HasColumnType("INTEGER")
                        .HasColumnName("switchingtimeoutalarmdelay");

                    b.Property<string>("SystemPwd")
                        .HasMaxLength(6)
                        .HasColumnType("TEXT")
                        .HasColumnName("systempwd");

                    b.Property<string>("Type")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("type");

                    // The Use… flags are non-null bools stored as 0/1 INTEGER, so every row
                    // carries an explicit value for each.
                    b.Property<bool>("UseIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercom");

                    b.Property<bool>("UseIntercomSip")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercomsip");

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

                    // LocalIp and LoginAccount are unique across entrance machines, as in
                    // CallingMachine.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

            // Face rows belong to a required house and are removed with it.
            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // Data is required and has no length limit, unlike Fingerprint.Data, which is
                    // capped at 1000.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    b.Property<DateTime?>("ExpiredData")
                        .HasColumnType("TEXT")
                        .HasColumnName("expireddata");

                    // FaceId is a uint stored in an INTEGER column; it has no index and no
                    // uniqueness.
                    b.Property<uint>("FaceId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("faceid");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseid");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("face");
                });

            // Fingerprint mirrors Face: a required house with cascade, plus CreateTime and HouseId
            // indexes.
            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Data")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseid");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("fingerprint");
                });

            // House is the parent of cards, faces, fingerprints and both house link tables. All of
            // them cascade, so deleting a house removes every one of those rows.
            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int>("AuditState")
                        .HasColumnType("INTEGER")
                        .HasColumnName("auditstate");

                    b.Property<DateTime>("BirthDay")
                        .HasColumnType("TEXT")
                        .HasColumnName("birthday");

                    // CitizenshipImageBase64 has no length limit, so a whole encoded image can sit
                    // in the row.
                    b.Property<string>("CitizenshipImageBase64")
                        .HasColumnType("TEXT")
                        .HasColumnName("citizenshipimagebase64");

                    b.Property<string>("CitizenshipNumber")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("citizenshipnumber");

                    b.Property<string>("CloudAccount")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("cloudaccount");

                    // CloudEnable is a required bool, while CloudAccount and CloudId are optional.
                    b.Property<bool>("CloudEnable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("cloudenable");

                    b.Property<string>("CloudId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("cloudid");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<int>("ElevatorScope")
                        .HasColumnType("INTEGER")
                        .HasColumnName("elevatorscope");

                    b.Property<int>("Gender")
                        .HasColumnType("INTEGER")
                        .HasColumnName("gender");

                    b.Property<string>("HouseAdress")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseadress");

                    b.Property<int>("HouseType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("housetype");

                    b.Property<int>("IdentityType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("identitytype");

                    b.Property<string>("IntercomLoginToken")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomuserid");

                    b.Property<string>("Interviewed")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("interviewed");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // Name is required and capped at 10. Its index is not unique, so several
                    // houses may share a name.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("Nation")
                        .HasMaxLength(10)
                        .HasColumnType("TEXT")
                        .HasColumnName("nation");

                    // OtherIntercomsJson holds up to 1000 characters in the model; the schema does
                    // not check its content.
                    b.Property<string>("OtherIntercomsJson")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT")
                        .HasColumnName("otherintercomsjson");

                    b.Property<string>("Telephone")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("telephone");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("Name");

                    b.ToTable("house");
                });

            // Links houses to entrance machines many-to-many. The unique pair stops duplicates:
            // house H may link to machine M once, and a second (H, M) fails.
            modelBuilder.Entity("Domain.Models.HouseEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("entrancemachineid");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseid");

                    b.HasKey("Id");

                    // This index exists because the unique index leads with HouseId and cannot
                    // serve lookups or cascades by machine alone.
                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

            // Links houses to building nodes under the same pattern: unique (HouseId,
            // RoomStructId) plus a separate index on RoomStructId.
            modelBuilder.Entity("Domain.Models.HouseRoom", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("houseid");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("RoomStructId");

                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

            // IndoorMachine has no login columns. LocalIp is unique among indoor machines, and
            // each machine is removed with its building node.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // IsMaster is a required bool; nothing in the schema limits how many machines
                    // on one node have it set.
                    b.Property<bool>("IsMaster")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ismaster");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("localip");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("softwareversion");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("indoormachine");
                });

            // Each video row needs both an entrance machine and a building node, and deleting
            // either one removes the row.
            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("entrancemachineid");

                    b.Property<DateTime>("LeaveTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("leavetime");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    // VideoUrl is required and capped at 256 in the model.
                    b.Property<string>("VideoUrl")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("videourl");

                    b.HasKey("Id");

                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("RoomStructId");

                    b.ToTable("leavevideo");
                });

            // Maps to table mediaaffichecontent. Most columns carry a mac_ prefix, but createtime,
            // lastmodifytime, expirationtime and publishtime do not, so hand-written SQL must use
            // these exact names.
            modelBuilder.Entity("Domain.Models.MediaContent", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    // ExpirationTime and PublishTime are nullable, so content may have neither
                    // set.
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
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_name");

                    // PositionId is optional. Deleting a MediaPosition removes the content
                    // pointing at it, while content with a null PositionId is untouched.
                    b.Property<string>("PositionId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_positionid");

                    b.Property<DateTime?>("PublishTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("publishtime");

                    b.Property<string>("Remarks")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_remarks");

                    b.Property<string>("ResourceMd5")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_resourcemd5");

                    b.Property<string>("ResourceUrl")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("mac_resourceurl");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("PositionId");

                    b.ToTable("mediaaffichecontent");
                });

            // Maps to mediaposition with mp_-prefixed columns except createtime, lastmodifytime
            // and enable. X, Y, Width and Height are required ints with no range check.
            modelBuilder.Entity("Domain.Models.MediaPosition", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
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
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mp_name");

                    b.Property<string>("Remarks")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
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

            // Pairs a media position with an equipment type, using mpe_-prefixed columns.
            modelBuilder.Entity("Domain.Models.MediaPositionEqType", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mpe_id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("EqType")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mpe_eqtype");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("PositionId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("mpe_positionid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Each EqType may appear once per position; no separate PositionId index
                    // exists because this one leads with it. With a null PositionId, SQLite allows
                    // the same EqType to repeat.
                    b.HasIndex("PositionId", "EqType")
                        .IsUnique();

                    b.ToTable("mediapositioneqtype");
                });

            // Matches the multichannelalarm table created in Up, including the unique Num index
            // and the required link to RoomStruct.
            modelBuilder.Entity("Domain.Models.MultiChannelAlarm", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Channels is a required int. The schema does not tie it to the count of
                    // alarmchannel rows, nor bound their channelindex by it.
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

                    // LocalIp is required but has no unique index in this entity.
                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("localip");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("Num")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("num");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Num is unique when set, and any number of rows may hold null.
                    b.HasIndex("Num")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("multichannelalarm");
                });

            // RoomEntranceMachine is a device tied to a required building node. Its Name is
            // optional and its LocalIp has no unique index.
            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("code");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("IntercomLoginToken")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomlogintoken");

                    b.Property<string>("IntercomUserId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("intercomuserid");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isonline");

                    b.Property<string>("KernelVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("kernelversion");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("localip");

                    b.Property<string>("Name")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("Num")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("num");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("roomstructid");

                    b.Property<string>("SoftwareVersion")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("softwareversion");

                    b.Property<bool>("UseIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercom");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("roomentrancemachine");
                });

            // Building nodes form a tree through ParentId. ParentId is required but has no foreign
            // key, so the database neither checks that a parent exists nor deletes children with
            // it. Most device and link tables point here with cascading delete.
            modelBuilder.Entity("Domain.Models.RoomStruct", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("FullName")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("fullname");

                    // IsRoom is a required bool stored as 0/1.
                    b.Property<bool>("IsRoom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isroom");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("LicenseCode")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT")
                        .HasColumnName("licensecode");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("NickName")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT")
                        .HasColumnName("nickname");

                    b.Property<string>("ParentId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("parentid");

                    // UnlockPassword is optional and capped at 40 in the model.
                    b.Property<string>("UnlockPassword")
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("unlockpassword");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("ParentId");

                    // Sibling names are unique, so under parent P the name "1" may exist once
                    // while another parent also has a child "1". The plain ParentId index above
                    // covers the same leading column.
                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

            // Settings are stored in t_sys_config; the schema itself does not limit the table to
            // one row.
            modelBuilder.Entity("Domain.Models.SysConfig", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasMaxLength(120)
                        .HasColumnType("TEXT")
                        .HasColumnName("address");

                    // Because a database default of true is declared, EF Core leaves the column
                    // out of the insert when the value is false. A new row saved with AutoUpgrade
                    // = false is therefore stored as true.
                    b.Property<bool>("AutoUpgrade")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(true)
                        .HasColumnName("autoupgrade");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Dns")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("dns");

                    b.Property<int>("FaceScheme")
                        .HasColumnType("INTEGER")
                        .HasColumnName("facescheme");

                    b.Property<string>("Gateway")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("gateway");

                    b.Property<bool>("IsReportPolice")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isreportpolice");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // LogsRetainDays is a required int with no range check.
                    b.Property<int>("LogsRetainDays")
                        .HasColumnType("INTEGER")
                        .HasColumnName("logsretaindays");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("RemoteCommunityId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("remotecommunityid");

                    b.Property<string>("RemoteCommunityName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("remotecommunityname");

                    b.Property<string>("RemoteIntercomUserIdFormat")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("remoteintercomuseridformat");

                    b.Property<string>("RemoteIotAuthorization")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("remoteiotauthorization");

                    // SkipIPRanges has no length limit and is stored as free text.
                    b.Property<string>("SkipIPRanges")
                        .HasColumnType("TEXT")
                        .HasColumnName("skipipranges");

                    b.Property<string>("StartIP")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("startip");

                    b.Property<string>("SubnetMask")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("subnetmask");

                    b.Property<string>("Tel")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("tel");

                    // The same default rule applies here: inserting a row with
                    // UpgradePackageProtectDays = 0 stores 2, because 0 is the int default and the
                    // column is omitted.
                    b.Property<int>("UpgradePackageProtectDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(2)
                        .HasColumnName("upgradepackageprotectdays");

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useremoteintercom");

                    // The __CurrentIp__ property maps to column currentip and is capped at 50.
                    b.Property<string>("__CurrentIp__")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("currentip");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

            // Template has only a required name and a file path capped at 300, with no index
            // besides the key.
            modelBuilder.Entity("Domain.Models.Template", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("fileuri");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.HasKey("Id");

                    b.ToTable("template");
                });

            // UpgradePackage has no index besides its key, so VersionCode and PackageName may
            // repeat across rows.
            modelBuilder.Entity("Domain.Models.UpgradePackage", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<DateTime?>("EffectTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("effecttime");

                    // FileMd5, FileUrl, PackageName and VersionName are all required, while
                    // EffectTime may be null.
                    b.Property<string>("FileMd5")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("filemd5");

                    b.Property<string>("FileUrl")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("fileurl");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("PackageName")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("packagename");

                    b.Property<int>("VersionCode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("versioncode");

                    b.Property<string>("VersionName")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("versionname");

                    b.HasKey("Id");

                    b.ToTable("upgradepackage");
                });

            // Maps to t_sys_userinfo with u_-prefixed columns. Account is required, capped at 15
            // and unique, so a second user with the same account fails on save.
            modelBuilder.Entity("Domain.Models.UserInfo", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_id");

                    b.Property<string>("Account")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_account");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

                    b.Property<string>("Creater")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_creater");

                    b.Property<string>("EMail")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_email");

                    // Enable is a required bool stored as 0/1.
                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("u_enable");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    b.Property<string>("Mobile")
                        .HasMaxLength(15)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_mobile");

                    b.Property<string>("Name")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_name");

                    b.Property<string>("Password")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("u_password");

                    b.HasKey("Id");

                    b.HasIndex("Account")
                        .IsUnique();

                    b.HasIndex("CreateTime");

                    b.ToTable("t_sys_userinfo");
                });

            // From here each block only attaches relationships. HasOne with a null navigation plus
            // WithMany() declares a foreign key with no navigation property on either side.
            // IsRequired makes the key non-null, and Cascade deletes dependants with their
            // principal.
            modelBuilder.Entity("Domain.Models.AlarmChannel", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // AnnouncementIndoorPublish has two required keys, so deleting either the announcement
            // or the node removes the link row.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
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

            // AnnouncementPublish cascades from both the announcement and the entrance machine.
            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // There is no IsRequired here, so BackupPackage.RoomStructId may stay null, and only
            // packages that name a deleted node are removed.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Card, Face and Fingerprint all hang from House with a required cascading key.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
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

            // Both sides of the house–machine link cascade, so removing either end clears the
            // pairing.
            modelBuilder.Entity("Domain.Models.HouseEntranceMachine", b =>
                {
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

            // HouseRoom follows the same rule for houses and building nodes.
            modelBuilder.Entity("Domain.Models.HouseRoom", b =>
                {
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
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // A LeaveVideo row is deleted when either its entrance machine or its building node is
            // deleted.
            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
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

            // MediaContent and MediaPositionEqType hold optional keys to MediaPosition that still
            // cascade when set.
            modelBuilder.Entity("Domain.Models.MediaContent", b =>
                {
                    b.HasOne("Domain.Models.MediaPosition", null)
                        .WithMany()
                        .HasForeignKey("PositionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.MediaPositionEqType", b =>
                {
                    b.HasOne("Domain.Models.MediaPosition", null)
                        .WithMany()
                        .HasForeignKey("PositionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // This required cascading link makes deleting a building node remove its alarm units,
            // matching the foreign key created in Up.
            modelBuilder.Entity("Domain.Models.MultiChannelAlarm", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // RoomEntranceMachine is the last device entity tied to a required building node with
            // cascade.
            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
