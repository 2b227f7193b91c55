/*
 * Adds the _debuglog table, in which each row records one uploaded debug log file: the device's id
 * and optional name, a log date, the file's location text and a creation time. It also describes
 * the full entity model that is in force once that table exists. Only Up and Down touch the
 * database: Up creates the table with its primary key, and Down drops it again with all its rows.
 * BuildTargetModel rebuilds every entity, index and foreign key by type name. It changes no
 * schema, but it gives EF Core a record of the model that Up leads to. The relationship blocks at
 * the end hold every cascade delete between rooms, houses, machines and announcements.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Domain;

namespace HostApp.Migrations
{
    /// <summary>
    /// Binds this migration to SqlDbContext, so only that context's migrator lists and applies it.
    /// The Migration attribute supplies the id that is written to the migrations history table once
    /// Up succeeds. Pending migrations are applied in ordinal order of that id, so it must not
    /// change after any database has recorded it; otherwise that database sees the migration as new
    /// and runs Up again.
    /// </summary>
    [DbContext(typeof(SqlDbContext))]
    [Migration("20201217091003_debuglogs")]
    public class debuglogs : Migration
    {
        /// <summary>
        /// Creates _debuglog with six columns. Only machinename may be NULL. Every DateTime column
        /// is declared TEXT because SQLite has no date type, and EF Core's SQLite provider writes
        /// dates as formatted text, so a filter on logdate or createtime compares strings. The
        /// maxLength values are kept in the model only: the column type is plain TEXT and SQLite
        /// enforces no length, so a 300-character fileuri is still stored.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The leading underscore is part of the table name, as it is for the other log tables
            // in this model. This name must match DebugLog's ToTable call in BuildTargetModel, or
            // the model and the real table disagree about where debug logs live.
            migrationBuilder.CreateTable(
                name: "_debuglog",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    machineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    machinename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    logdate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    fileuri = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // EF Core names the key "PK_" followed by the table name, which gives the
                    // double underscore here. No other index is created, so a lookup by machineid
                    // or logdate reads every row of the table.
                    table.PrimaryKey("PK__debuglog", x => x.id);
                });
        }

        /// <summary>
        /// Reverses Up by dropping _debuglog together with every stored row. Nothing is copied out
        /// first, so updating the database back to the migration before this one loses all debug
        /// log entries, and running Up again starts with an empty table.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "_debuglog");
        }

        /// <summary>
        /// Rebuilds the entire model that exists after Up, not only the new table. Each entity is
        /// named by a string rather than by its CLR type, so this method keeps compiling when the
        /// Domain classes are renamed or changed. Editing it alters no table, because only Up and
        /// Down issue schema operations.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records, as metadata, the EF Core version the model was built with. It adds no
            // column, index or constraint.
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.0");

            // Property names are the CLR names, and HasColumnName gives the lowercase column. LINQ
            // queries therefore use AlarmTime, while raw SQL must use alarmtime. Id needs no
            // IsRequired because a primary key can never be NULL. Among the other strings only
            // MachineId is required, and ImageSrc and MachineName may be NULL.
            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("AlarmTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("alarmtime");

                    // The column is a plain INTEGER with no check constraint, so the database
                    // accepts any int value and cannot tell a known alarm type from an unknown
                    // one.
                    b.Property<int>("AlarmType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("alarmtype");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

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

                    b.HasKey("Id");

                    // This index lets queries that filter or sort alarm rows by creation time, for
                    // example paging from the newest, seek through the index instead of reading
                    // the whole table. Most tables in this model carry the same CreateTime index.
                    b.HasIndex("CreateTime");

                    b.ToTable("_alarmlog");
                });

            // These definitions must stay in step with the CreateTable call in Up. That means the
            // same six column names, TEXT types and lengths, FileUri and MachineId required, and
            // MachineName optional; if the two differ, the model no longer describes the real
            // table.
            modelBuilder.Entity("Domain.Logs.DebugLog", b =>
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
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("fileuri");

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

                    // The only key is Id, which matches the single constraint Up creates. DebugLog
                    // therefore has no CreateTime index, unlike the other log entities.
                    b.HasKey("Id");

                    b.ToTable("_debuglog");
                });

            // The room is stored twice, by id and by full name, and both are required. Neither
            // column is a foreign key, so an alarm row keeps whatever room text was written to it
            // even if the RoomStruct is later renamed or deleted.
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

                    // HandleTime is a DateTime? and Handler is optional text, while AlarmType,
                    // CreateTime and the room columns are required. A row can therefore exist with
                    // both handle columns NULL, and code reading them must allow for that.
                    b.Property<DateTime?>("HandleTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("handletime");

                    b.Property<string>("Handler")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("handler");

                    // The model allows up to 100 characters here, which is a separate limit from
                    // any length on RoomStruct's own name columns. As everywhere in this model,
                    // SQLite itself stores longer text if it is given.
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

            // In IntercomLog, BeginTime, EndTime and CreateTime are required, but UnlockTime is a
            // DateTime? and may be NULL. A row can therefore be stored with no unlock time at all,
            // and readers must check for null before using it.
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

                    // HouseName and HouseAddress are plain optional text with no link to the house
                    // table. A log row keeps the values written into it and does not follow later
                    // changes to a house.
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

            // UnlockLog requires only MachineId, UnlockTime, UnlockType and CreateTime. Card,
            // house, image, similarity and temperature details are all optional. HouseId here is
            // not a foreign key, so deleting a house leaves its unlock rows and their house text
            // untouched.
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

                    // A bool? stored as INTEGER has three states: NULL, 0 for false and 1 for
                    // true. Code that reads IsIn must therefore treat null as its own case rather
                    // than as false.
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

                    // A double maps to SQLite REAL, an 8-byte floating-point value, so the value
                    // is kept to double precision. The column is nullable, so rows without a
                    // similarity value hold NULL.
                    b.Property<double?>("Similarity")
                        .HasColumnType("REAL")
                        .HasColumnName("similarity");

                    // The double property Temperature is stored in the column temperature2. The
                    // column named temperature belongs to the decimal property __Temperature__
                    // below, so raw SQL that reads temperature gets the decimal value, not this
                    // one.
                    b.Property<double?>("Temperature")
                        .HasColumnType("REAL")
                        .HasColumnName("temperature2");

                    b.Property<DateTime>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    b.Property<int>("UnlockType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("unlocktype");

                    // EF Core's SQLite provider stores decimal as TEXT because SQLite has no exact
                    // decimal type. The value comes back exactly, but the database compares it as
                    // text: in raw SQL "10.5" sorts before "9.8".
                    b.Property<decimal?>("__Temperature__")
                        .HasColumnType("TEXT")
                        .HasColumnName("temperature");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

            // Title and TextContent are required, with limits of 50 and 250 recorded in the model.
            // An announcement has no column naming its targets; it reaches rooms and entrance
            // machines only through the two publish tables that follow.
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

            // Each row links one announcement to one RoomStruct, and both ids are required. No
            // unique index covers the pair, so the database accepts the same announcement linked
            // to the same room more than once.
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

                    // Separate indexes on AnnouncementId and RoomStructId serve lookups from
                    // either side. They also serve the cascade deletes declared at the end, which
                    // find child rows by these columns whenever an announcement or a room is
                    // deleted.
                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

            // This table has the same shape as the indoor publish table, but its target is an
            // entrance machine. Both ids are required and indexed, and there is again no unique
            // index on the pair.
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

            // RoomStructId has no IsRequired, so a backup package may belong to no RoomStruct.
            // FileUri, in contrast, is required. Both CreateTime and RoomStructId are indexed.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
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

            // LocalIp and LoginAccount each have a unique index, so no two calling machines can
            // share an address or an account. The uniqueness holds within this table only, so an
            // entrance or indoor machine may still use the same LocalIp.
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

                    // SQLite lets a unique index hold several NULLs, but LocalIp is required, so
                    // every row needs its own non-null value. An insert that reuses an address
                    // fails with a constraint error, and EF Core rolls back the rest of that
                    // SaveChanges with it.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

            // Card Data is required and unique across the whole table, so one card value can be
            // stored for only one house at a time. HouseId is required and indexed, so a card is
            // always tied to a house.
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

                    b.Property<string>("Data")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    // ExpiredDate may be NULL, unlike CreateTime and LastModifyTime. Code that
                    // compares it with the current time must decide what a card with no date
                    // means.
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

            // Each entrance machine keeps its settings as columns on its own row. The booleans are
            // stored as 0 or 1, and the counts and hours are plain INTEGER with no check
            // constraint, so the database itself accepts any int in Volume, NightStartHour,
            // NightEndHour or RestartTime.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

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

                    // The login token may be up to 500 characters in the model, which is larger
                    // than any other string column on this row. Both intercom columns are
                    // optional, so a machine can exist without them.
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

                    b.Property<int>("NightEndHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightendhour");

                    b.Property<int>("NightStartHour")
                        .HasColumnType("INTEGER")
                        .HasColumnName("nightstarthour");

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

                    b.Property<bool>("UseIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercom");

                    b.Property<bool>("UseIntercomSip")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useintercomsip");

                    // No database default is configured for these flags, so a new row gets false
                    // for every Use flag unless the entity sets it. SwitchingTimeoutAlarmDelay is
                    // stored separately from its flag and is kept even while the flag is false.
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

                    // The unique indexes match those on CallingMachine: one row per address and
                    // one per account, checked only within this table.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

            // Face Data has no max length, so it is unbounded TEXT. FaceId is a uint stored as
            // INTEGER; because SQLite integers are 64-bit signed, every uint value up to
            // 4294967295 fits without wrapping. The property name ExpiredData maps to the column
            // expireddata.
            modelBuilder.Entity("Domain.Models.Face", b =>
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
                        .HasColumnType("TEXT")
                        .HasColumnName("data");

                    b.Property<DateTime?>("ExpiredData")
                        .HasColumnType("TEXT")
                        .HasColumnName("expireddata");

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

            // Fingerprint Data is required, with a limit of 1000 recorded in the model. Like cards
            // and faces, each fingerprint belongs to exactly one house through the required and
            // indexed HouseId.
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

            // Name is the only required text on a house; it is limited to 10 in the model and
            // indexed but not unique, so two houses may share a name. CitizenshipImageBase64 has
            // no max length, so that column can grow to the full size of whatever string is saved.
            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int>("AuditState")
                        .HasColumnType("INTEGER")
                        .HasColumnName("auditstate");

                    // BirthDay is a non-nullable DateTime, so a house saved without a known
                    // birthday still stores the text of DateTime.MinValue rather than NULL.
                    b.Property<DateTime>("BirthDay")
                        .HasColumnType("TEXT")
                        .HasColumnName("birthday");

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

                    // ElevatorScope, Gender, HouseType, IdentityType and AuditState are plain
                    // INTEGER columns with no default and no check. A new house row gets 0 in each
                    // unless the entity sets another value.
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

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("Nation")
                        .HasMaxLength(10)
                        .HasColumnType("TEXT")
                        .HasColumnName("nation");

                    // OtherIntercomsJson is stored as ordinary text; the database does not parse
                    // it or check its format, so reading code must handle text that fails to
                    // parse.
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

            // This join table between House and EntranceMachine has its own string id. The
            // composite unique index (HouseId, EntranceMachineId) stops a pair from being stored
            // twice: inserting h1 with m1 a second time fails, while h1 with m2 and h2 with m1 are
            // both allowed.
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

                    // The composite index starts with HouseId, so it already serves lookups by
                    // house. This separate index on EntranceMachineId is what lets lookups by
                    // machine, and cascade deletes from EntranceMachine, seek rather than scan.
                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

            // This table links houses to RoomStruct rows. The unique pair (HouseId, RoomStructId)
            // allows each house to be linked to a given RoomStruct at most once, while one house
            // may link to many RoomStructs and one RoomStruct to many houses.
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

                    // The composite index leads with HouseId, so lookups and cascades by
                    // RoomStructId alone need this second index.
                    b.HasIndex("RoomStructId");

                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

            // IndoorMachine has a unique LocalIp but, unlike the calling and entrance machines, no
            // login account. IsMaster is a plain bool, and nothing in the model limits how many
            // machines in one RoomStruct have it set.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("createtime");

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

            // A LeaveVideo row links a required video URL to both an entrance machine and a
            // RoomStruct. Both ids are required and indexed. There is no CreateTime index, so
            // ordering leave videos by creation time reads the whole table.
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

            // This entity has the same identity and version columns as EntranceMachine, but Name
            // is optional and no index makes LocalIp unique here. Two RoomEntranceMachine rows may
            // therefore share an address.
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

            // Rows form a tree through ParentId, which is required and indexed. ParentId is not
            // declared as a foreign key, so the database never checks that the parent exists, and
            // deleting a row does not delete the rows below it.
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

                    b.Property<bool>("IsRoom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isroom");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastmodifytime");

                    // LicenseCode, NickName and UnlockPassword are optional, with limits of 20, 20
                    // and 40 recorded in the model. Name is required and limited to 20.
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

                    b.Property<string>("UnlockPassword")
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("unlockpassword");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("ParentId");

                    // Sibling names must be unique under the same parent: two children named "101"
                    // under p1 are refused, while "101" under p1 and "101" under p2 are both
                    // allowed. Name matching in this index uses SQLite's default binary collation,
                    // so "A1" and "a1" count as different names.
                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

            // SysConfig lives in t_sys_config with no index besides the key and no relationships.
            // Nothing in the model limits the table to a single row, so code that reads the
            // settings must decide which row applies.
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

                    // With HasDefaultValue(true) on a bool, EF Core treats false as "not set" on
                    // insert. It leaves the column out, and the database default true is stored
                    // instead. An explicit false is therefore kept only when it is written later
                    // by an update.
                    b.Property<bool>("AutoUpgrade")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("autoupgrade")
                        .HasDefaultValue(true);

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

                    // LogsRetainDays has no database default, so a new row gets 0 unless the
                    // entity sets it. The column accepts any int, including negative values.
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

                    // SkipIPRanges is unbounded text; its format is neither parsed nor checked by
                    // the database. StartIP, SubnetMask, Gateway and Dns are separate optional
                    // columns limited to 50 in the model.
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

                    // The same rule as AutoUpgrade applies here: an entity inserted with 0 has the
                    // column left out and gets 2. Only a later update can store 0.
                    b.Property<int>("UpgradePackageProtectDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("upgradepackageprotectdays")
                        .HasDefaultValue(2);

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useremoteintercom");

                    // The property __CurrentIp__ is stored in the column currentip. Raw SQL must
                    // use the column name, and LINQ must use the property name as written.
                    b.Property<string>("__CurrentIp__")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("currentip");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

            // Template has only a required name and a file location, limited to 300 in the model.
            // Beyond the key it has no index, so a lookup by name reads the whole table.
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

            // FileMd5, FileUrl, PackageName and VersionName are required, and EffectTime may be
            // NULL. No unique index covers PackageName or VersionCode, so the database accepts the
            // same package and version stored twice.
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

            // UserInfo columns carry a u_ prefix, except createtime and lastmodifytime, and the
            // key column is u_id, not id. Account is required and unique, so a second user with
            // the same account fails on insert. Under SQLite's default binary collation, accounts
            // that differ only in letter case count as different.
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

            // Relationships are declared in a second Entity call per type, and EF Core merges each
            // one into the earlier block of the same name. HasOne with a null navigation and
            // WithMany with no argument means neither class has a navigation property, so related
            // rows are reached only through the id columns.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    // Cascade maps to ON DELETE CASCADE in SQLite and also makes EF Core delete
                    // tracked dependents itself. The database applies it only while foreign key
                    // enforcement is on, which EF Core's SQLite provider switches on when it opens
                    // a connection.
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting either an Announcement or a RoomStruct removes the link rows that
                    // point to it. A link row therefore never outlives either side, and inserting
                    // one with an id that matches no row fails.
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

                    // When an entrance machine is deleted, its announcement links go with it. The
                    // announcement itself stays, because the cascade runs only from parent to link
                    // row.
                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    // Without IsRequired, RoomStructId may be NULL. A backup with NULL has no
                    // parent and is untouched by any RoomStruct delete. A backup with a value must
                    // name an existing RoomStruct and is deleted with it.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    // Deleting a RoomStruct deletes every calling machine that names it. Because
                    // the RoomStruct tree has no foreign key on ParentId, only machines pointing
                    // at that exact row are affected, not machines under its child rows.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    // Deleting a House deletes its cards. Through the blocks below, the same
                    // delete also removes its faces, fingerprints, entrance machine links and room
                    // links, so one delete clears every credential the house owns.
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    // Cascades chain across tables. Deleting a RoomStruct deletes its entrance
                    // machines, and each of those then deletes its AnnouncementPublish,
                    // HouseEntranceMachine and LeaveVideo rows, so one delete can remove rows from
                    // several tables at once.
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
                    // Both sides of this join are required and cascade. The link disappears when
                    // either the machine or the house is deleted, and a link can only be inserted
                    // when both rows already exist.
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
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // HouseRoom follows the same rule as HouseEntranceMachine: deleting the house
                    // or the RoomStruct removes the link, and the other side is kept.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    // Indoor machines are deleted together with the RoomStruct they name. Their
                    // unique LocalIp values are then free for new rows.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
                    // A LeaveVideo can be reached by two cascade paths from one RoomStruct:
                    // directly through RoomStructId, and through its entrance machine. SQLite
                    // accepts both paths, and the row is simply deleted once.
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

            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    // RoomEntranceMachine rows go with their RoomStruct. None of the log entities
                    // gets a relationship, so log rows keep their device and room id text after
                    // the device or room they name is deleted.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
        }
    }
}
