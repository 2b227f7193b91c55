/*
 * Adds two optional text columns, kernelversion and softwareversion, to each of the
 * roomentrancemachine, indoormachine and callingmachine tables, and drops them again when the step
 * is reverted. Up and Down are exact mirrors, so applying and then reverting leaves the three tables
 * with their earlier column sets.
 * BuildTargetModel describes every entity, column, index and foreign key as they stand once Up has
 * run. EF Core reads this model as the target state of this step, so it must agree with Up for
 * later schema diffs to come out right. The relationship blocks near the end make deletes cascade:
 * removing a RoomStruct, House, Announcement or EntranceMachine row also removes the rows that
 * point at it.
 */
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace HostApp.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this step to SqlDbContext, so the migrations tooling applies it
    /// only to that context. The Migration attribute gives the ID that EF Core sorts steps by and
    /// records in its history table once Up has run. Renaming the ID after the step has been
    /// applied would make EF Core treat it as a new, unapplied step.
    /// </summary>
    [DbContext(typeof(SqlDbContext))]
    [Migration("20200304013225_roommachine_versionable")]
    public class roommachine_versionable : Migration
    {
        /// <summary>
        /// Runs all six column additions inside one migration step. EF Core records the step as
        /// applied only after every operation succeeds. If a name already exists on its table, the
        /// database rejects that operation and the step is not recorded.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so every existing row simply gets NULL and no default value
            // is needed. A non-nullable string column would need a default for rows already in the
            // table. SQLite does not enforce a length on TEXT, so the limit of 300 is kept as
            // model metadata only.
            migrationBuilder.AddColumn<string>(
                name: "kernelversion",
                table: "roomentrancemachine",
                maxLength: 300,
                nullable: true);

            // Same shape as kernelversion: nullable, so existing rows read NULL until the device's
            // version is written, with the same length limit of 300. The name here must match the
            // name dropped in Down, the "softwareversion" property mapping at 1067, and any code
            // that reads the column.
            migrationBuilder.AddColumn<string>(
                name: "softwareversion",
                table: "roomentrancemachine",
                maxLength: 300,
                nullable: true);

            // The indoor and calling machines report the same two versions, with the same shape.
            migrationBuilder.AddColumn<string>(
                name: "kernelversion",
                table: "indoormachine",
                maxLength: 300,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "softwareversion",
                table: "indoormachine",
                maxLength: 300,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "kernelversion",
                table: "callingmachine",
                maxLength: 300,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "softwareversion",
                table: "callingmachine",
                maxLength: 300,
                nullable: true);
        }

        /// <summary>
        /// Undoes Up by removing the six columns. Any version strings stored in them are lost, and
        /// running Up again restores the columns with NULL in every row. The drops are independent
        /// of each other, so their order does not matter.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Table and column names must match those used in Up exactly, or the database reports
            // a missing column.
            migrationBuilder.DropColumn(
                name: "kernelversion",
                table: "roomentrancemachine");

            // Drops the second column that Up added. Nothing else in the model depends on it: it
            // has no index and no foreign key.
            migrationBuilder.DropColumn(
                name: "softwareversion",
                table: "roomentrancemachine");

            migrationBuilder.DropColumn(
                name: "kernelversion",
                table: "indoormachine");

            migrationBuilder.DropColumn(
                name: "softwareversion",
                table: "indoormachine");

            migrationBuilder.DropColumn(
                name: "kernelversion",
                table: "callingmachine");

            migrationBuilder.DropColumn(
                name: "softwareversion",
                table: "callingmachine");
        }

        /// <summary>
        /// Declares the whole data model, not just the change made by Up. Each entity block lists
        /// its properties with column name, store type and length, then its key, indexes and table
        /// name. The foreign keys follow in a second pass near the end. EF Core accepts a second
        /// Entity call on the same type name and adds to that entity's configuration. Properties
        /// after Id appear in name order.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Stores the EF Core version as a model annotation. This is metadata and does not
            // change any table or column.
            modelBuilder.HasAnnotation("ProductVersion", "3.1.0");

            // Alarm records for door-station devices, stored in the _alarmlog table. No foreign
            // key is declared for this log entity, so deleting a device does not remove its alarm
            // rows. The row carries its own MachineId and MachineName text, so it needs no join to
            // a device table.
            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    // Every entity in this model uses a string primary key of at most 50
                    // characters, stored as TEXT. Since the key is a string rather than an
                    // integer, SQLite does not use it as the rowid alias.
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // SQLite has no date type, so the provider stores every DateTime in this model
                    // as TEXT. Filtering and ordering on such a column follow the provider's text
                    // format.
                    b.Property<DateTime>("AlarmTime")
                        .HasColumnName("alarmtime")
                        .HasColumnType("TEXT");

                    // An enum-like int stored as INTEGER. The meaning of each value is defined by
                    // the application's own type, not by the schema.
                    b.Property<int>("AlarmType")
                        .HasColumnName("alarmtype")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Stores a path or address string for an image, limited to 256 characters.
                    // Nullable, so an alarm may have no image.
                    b.Property<string>("ImageSrc")
                        .HasColumnName("imagesrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    // Required, so an insert with a null MachineId fails with a NOT NULL
                    // constraint error. The value is not checked against any device table.
                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnName("machineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("MachineName")
                        .HasColumnName("machinename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // The key column id gets a primary key constraint, so inserting a second row
                    // with the same id fails.
                    b.HasKey("Id");

                    // A non-unique index on CreateTime. It speeds up range filters and ordering by
                    // creation time. Most tables here carry the same index.
                    b.HasIndex("CreateTime");

                    // The log tables use names with a leading underscore. The model tables use
                    // plain names.
                    b.ToTable("_alarmlog");
                });

            // Alarms raised for a room node rather than a device, stored in _indooralarmlog. There
            // is no foreign key, so the room identifiers are plain text and deleting the
            // RoomStruct leaves these rows in place.
            modelBuilder.Entity("Domain.Logs.IndoorAlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("AlarmMessage")
                        .HasColumnName("alarmmessage")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("AlarmType")
                        .HasColumnName("alarmtype")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Nullable, unlike CreateTime. A row can therefore exist before it is handled,
                    // with both HandleTime and Handler left as NULL.
                    b.Property<DateTime?>("HandleTime")
                        .HasColumnName("handletime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Handler")
                        .HasColumnName("handler")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // The room's full name is held on the log row itself, with a limit of 100
                    // characters. That is twice RoomStruct's fullname limit of 50 at 1096.
                    b.Property<string>("RoomStructFullName")
                        .IsRequired()
                        .HasColumnName("roomstructfullname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(100);

                    // Required text that identifies the room node. No index or foreign key is
                    // declared on it here, so lookups by room scan the table.
                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_indooralarmlog");
                });

            // Call records for intercom sessions, stored in _intercomlog and indexed only on
            // CreateTime. Like the other logs it has no foreign keys, so it survives deletion of
            // the device it names.
            modelBuilder.Entity("Domain.Logs.IntercomLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // BeginTime and EndTime are both non-nullable. A row must therefore carry both
                    // times when it is inserted.
                    b.Property<DateTime>("BeginTime")
                        .HasColumnName("begintime")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("EndTime")
                        .HasColumnName("endtime")
                        .HasColumnType("TEXT");

                    // The address and name text are held on the row itself, with limits of 150 and
                    // 30 characters. No house id is stored in this table.
                    b.Property<string>("HouseAddress")
                        .HasColumnName("houseaddress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(150);

                    b.Property<string>("HouseName")
                        .HasColumnName("housename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(30);

                    b.Property<string>("ImageSrc")
                        .HasColumnName("imagesrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnName("machineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("MachineName")
                        .HasColumnName("machinename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Nullable, so a call with no unlock leaves this column as NULL. The
                    // same-named column in _unlocklog is non-nullable.
                    b.Property<DateTime?>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_intercomlog");
                });

            // Unlock events, stored in _unlocklog. HouseId is present but optional and has no
            // foreign key. Removing a House therefore neither blocks nor deletes these rows.
            modelBuilder.Entity("Domain.Logs.UnlockLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("HouseAddress")
                        .HasColumnName("houseaddress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(150);

                    // Optional reference held as plain text. An unlock done without a resident
                    // identity can store NULL here.
                    b.Property<string>("HouseId")
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("HouseName")
                        .HasColumnName("housename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(30);

                    b.Property<string>("ImageSrc")
                        .HasColumnName("imagesrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    // A nullable bool stored as INTEGER. SQLite keeps 1 for true, 0 for false and
                    // NULL when the value is unset.
                    b.Property<bool?>("IsIn")
                        .HasColumnName("isin")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnName("machineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("MachineName")
                        .HasColumnName("machinename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Non-nullable here, so every unlock row records its time. CreateTime is also
                    // stored, and only CreateTime is indexed.
                    b.Property<DateTime>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    // An int code stored as INTEGER. Its values come from the application, and the
                    // schema accepts any integer.
                    b.Property<int>("UnlockType")
                        .HasColumnName("unlocktype")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

            // Notice text kept in the announcement table. The two publish tables below link a
            // notice to room nodes and to entrance devices. Deleting an announcement cascades to
            // both publish tables.
            modelBuilder.Entity("Domain.Models.Announcement", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // Title (at most 50 characters) and TextContent (at most 250) are both
                    // required. On SQLite only the NOT NULL part is enforced by the database.
                    b.Property<string>("TextContent")
                        .IsRequired()
                        .HasColumnName("textcontent")
                        .HasColumnType("TEXT")
                        .HasMaxLength(250);

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnName("title")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("announcement");
                });

            // A link table that pairs an announcement with a RoomStruct node, one row per pair.
            // There is no unique index on the pair, so the same announcement can be linked to the
            // same node more than once.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasColumnName("announcementid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    // Separate indexes on each foreign key column. They serve lookups from either
                    // side and the cascade deletes set up at 1379.
                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

            // A link table that pairs an announcement with an entrance device. Like the indoor
            // variant it has no unique index on the pair, so duplicate pairs are accepted.
            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("AnnouncementId")
                        .IsRequired()
                        .HasColumnName("announcementid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnName("entrancemachineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    // This index on EntranceMachineId serves both device-side lookups and the
                    // cascade from entrancemachine at 1402.
                    b.HasIndex("EntranceMachineId");

                    b.ToTable("announcementpublish");
                });

            // Records of backup files, each with a required FileUri of at most 256 characters. The
            // entity may be tied to a room node.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnName("fileuri")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    // The only RoomStructId in this model that is nullable. A backup row with NULL
                    // here belongs to no room node, and the cascade at 1409 never touches it.
                    b.Property<string>("RoomStructId")
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("backuppackage");
                });

            // A device entity with login credentials and network settings, stored in
            // callingmachine. It already has the two version columns that Up adds to
            // roomentrancemachine, with the same 300-character limit.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsOnline")
                        .HasColumnName("isonline")
                        .HasColumnType("INTEGER");

                    // Optional and not indexed. This is the same shape Up gives
                    // roomentrancemachine.kernelversion.
                    b.Property<string>("KernelVersion")
                        .HasColumnName("kernelversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // Required, and made unique by the index at 450. Inserting a second device
                    // with the same LocalIp string fails. Because the check compares strings, two
                    // spellings of one address are treated as different values.
                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnName("localip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasColumnName("loginaccount")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Stored as a required text column of at most 50 characters. The schema
                    // applies no transformation to the value.
                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasColumnName("loginpassword")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // A unique index on LocalIp, so each address string may appear in
                    // callingmachine at most once.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    // A unique index on LoginAccount, so no two devices in this table can share an
                    // account name.
                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

            // Access cards that belong to a House. The required HouseId with cascade delete at
            // 1426 means that removing a House removes all its cards.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // An int stored as INTEGER. The schema places no range on it.
                    b.Property<int>("AlgMode")
                        .HasColumnName("algmode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required card data of at most 50 characters. The unique index at 496 means
                    // that one card value can belong to only one House row.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnName("data")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // Inserting a Card whose Data already exists fails, even when the HouseId is
                    // different.
                    b.HasIndex("Data")
                        .IsUnique();

                    b.HasIndex("HouseId");

                    b.ToTable("card");
                });

            // The main entrance device entity, with login, network, intercom and behaviour
            // settings. Several tables depend on it: announcementpublish, houseentrancemachine and
            // leavevideo all cascade from it. Deleting an entrancemachine row removes those link
            // and video rows as well.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Bell, MediaDay, MediaNight, RestartTime and Volume are plain ints. The
                    // schema stores them with no range checks.
                    b.Property<int>("Bell")
                        .HasColumnName("bell")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Code")
                        .HasColumnName("code")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // The token column allows 500 characters, the longest string limit on this
                    // table.
                    b.Property<string>("IntercomLoginToken")
                        .HasColumnName("intercomlogintoken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500);

                    b.Property<string>("IntercomUserId")
                        .HasColumnName("intercomuserid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<bool>("IsOnline")
                        .HasColumnName("isonline")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KernelVersion")
                        .HasColumnName("kernelversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnName("localip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("LoginAccount")
                        .IsRequired()
                        .HasColumnName("loginaccount")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("LoginPassword")
                        .IsRequired()
                        .HasColumnName("loginpassword")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("MediaDay")
                        .HasColumnName("mediaday")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaNight")
                        .HasColumnName("medianight")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // The night start and end hours are separate ints. The schema sets no rule on
                    // their order, so a start hour greater than the end hour is accepted.
                    b.Property<int>("NightEndHour")
                        .HasColumnName("nightendhour")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NightStartHour")
                        .HasColumnName("nightstarthour")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Num")
                        .HasColumnName("num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("RestartTime")
                        .HasColumnName("restarttime")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // SharePwd and SystemPwd are optional with a 6-character limit. On SQLite that
                    // limit is model metadata only.
                    b.Property<string>("SharePwd")
                        .HasColumnName("sharepwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6);

                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    // A delay value paired with the UseSwitchingTimeoutAlarm flag at 629. The
                    // schema stores both columns independently and does not link them.
                    b.Property<int>("SwitchingTimeoutAlarmDelay")
                        .HasColumnName("switchingtimeoutalarmdelay")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SystemPwd")
                        .HasColumnName("systempwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6);

                    // Each Use flag is a non-nullable bool stored as INTEGER, so it is always 0 or
                    // 1.
                    b.Property<bool>("UseIntercom")
                        .HasColumnName("useintercom")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseIntercomSip")
                        .HasColumnName("useintercomsip")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseSwitchingTimeoutAlarm")
                        .HasColumnName("useswitchingtimeoutalarm")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseTamperAlarm")
                        .HasColumnName("usetamperalarm")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseUnlockByBluetooth")
                        .HasColumnName("useunlockbybluetooth")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseUnlockByNoValidate")
                        .HasColumnName("useunlockbynovalidate")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseUnlockByPassword")
                        .HasColumnName("useunlockbypassword")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Volume")
                        .HasColumnName("volume")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // As on callingmachine, LocalIp and LoginAccount each carry their own unique
                    // index. The rule applies within this table only, so the same address may
                    // still appear in callingmachine.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

            // Face records owned by a House. They cascade away when that House is deleted, through
            // the relationship at 1444.
            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required, with no length limit configured. It is the only unbounded required
                    // string column among the credential tables.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnName("data")
                        .HasColumnType("TEXT");

                    // Nullable, so a face with NULL here has no expiry recorded.
                    b.Property<DateTime?>("ExpiredData")
                        .HasColumnName("expireddata")
                        .HasColumnType("TEXT");

                    // A 64-bit integer id stored as INTEGER. It is separate from the string
                    // primary key and carries no index.
                    b.Property<long>("FaceId")
                        .HasColumnName("faceid")
                        .HasColumnType("INTEGER");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("face");
                });

            // Fingerprint records owned by a House, with the same cascade pattern as Card and
            // Face.
            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required data of at most 1000 characters. Unlike Card.Data it has no unique
                    // index, so two rows may hold the same fingerprint data.
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnName("data")
                        .HasColumnType("TEXT")
                        .HasMaxLength(1000);

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("HouseId");

                    b.ToTable("fingerprint");
                });

            // Resident records. Card, Face, Fingerprint, HouseEntranceMachine and HouseRoom all
            // depend on a House through required foreign keys with cascade delete. Deleting one
            // House removes all of those dependent rows.
            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // AuditState, Gender, HouseType and IdentityType are int codes. The schema
                    // stores whatever integer the application writes.
                    b.Property<int>("AuditState")
                        .HasColumnName("auditstate")
                        .HasColumnType("INTEGER");

                    // Non-nullable, so every House row must carry a date here.
                    b.Property<DateTime>("BirthDay")
                        .HasColumnName("birthday")
                        .HasColumnType("TEXT");

                    b.Property<string>("CitizenshipNumber")
                        .HasColumnName("citizenshipnumber")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("CloudAccount")
                        .HasColumnName("cloudaccount")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // A non-nullable flag beside the optional CloudAccount and CloudId. The schema
                    // does not require the two ids to be set when the flag is true.
                    b.Property<bool>("CloudEnable")
                        .HasColumnName("cloudenable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CloudId")
                        .HasColumnName("cloudid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<int>("Gender")
                        .HasColumnName("gender")
                        .HasColumnType("INTEGER");

                    // The property keeps the spelling HouseAdress, and its column is houseadress.
                    // Any mapping or query that uses this column must spell it the same way.
                    b.Property<string>("HouseAdress")
                        .HasColumnName("houseadress")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("HouseType")
                        .HasColumnName("housetype")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdentityType")
                        .HasColumnName("identitytype")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IntercomLoginToken")
                        .HasColumnName("intercomlogintoken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500);

                    b.Property<string>("IntercomUserId")
                        .HasColumnName("intercomuserid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // The only required column besides the key, with a limit of 10 characters. It
                    // is also indexed at 841 for lookups by name.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(10);

                    b.Property<string>("Nation")
                        .HasColumnName("nation")
                        .HasColumnType("TEXT")
                        .HasMaxLength(10);

                    // Holds JSON as plain text of at most 1000 characters. The schema does not
                    // parse or validate it.
                    b.Property<string>("OtherIntercomsJson")
                        .HasColumnName("otherintercomsjson")
                        .HasColumnType("TEXT")
                        .HasMaxLength(1000);

                    b.Property<string>("Telephone")
                        .HasColumnName("telephone")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // A non-unique index on Name, so two House rows may share a name.
                    b.HasIndex("Name");

                    b.ToTable("house");
                });

            // A link table that says which House may use which entrance device. Both foreign keys
            // cascade, so the link disappears when either side is deleted.
            modelBuilder.Entity("Domain.Models.HouseEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnName("entrancemachineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    // The composite unique index at 873 leads with HouseId. Lookups by
                    // EntranceMachineId alone cannot use it, so this column gets its own index.
                    b.HasIndex("EntranceMachineId");

                    // A unique pair, so a House can be linked to a given entrance device only
                    // once. For example, a second insert of (house A, device 1) fails, while
                    // (house A, device 2) succeeds.
                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

            // A link table between House and RoomStruct, built the same way as
            // HouseEntranceMachine. It has no LastModifyTime column.
            modelBuilder.Entity("Domain.Models.HouseRoom", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("HouseId")
                        .IsRequired()
                        .HasColumnName("houseid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    // As at 871, the composite index at 906 leads with HouseId, so lookups by
                    // RoomStructId need this separate index.
                    b.HasIndex("RoomStructId");

                    // Each House can be linked to a given RoomStruct node at most once. Duplicate
                    // inserts fail.
                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

            // An indoor device tied to a room node. It has version columns of the same shape Up
            // adds to roomentrancemachine. LocalIp is unique within this table, while RoomStructId
            // is indexed but not unique.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // A bool flag stored as INTEGER. Nothing in the schema limits how many rows
                    // for one RoomStructId may have it set.
                    b.Property<bool>("IsMaster")
                        .HasColumnName("ismaster")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsOnline")
                        .HasColumnName("isonline")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KernelVersion")
                        .HasColumnName("kernelversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnName("localip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // A unique index on LocalIp within indoormachine, which fails the second row
                    // with a repeated address string.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("indoormachine");
                });

            // Video records tied to both an entrance device and a room node. They cascade from
            // either parent, so deleting the device or the node removes the video rows that
            // reference it.
            modelBuilder.Entity("Domain.Models.LeaveVideo", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("EntranceMachineId")
                        .IsRequired()
                        .HasColumnName("entrancemachineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("LeaveTime")
                        .HasColumnName("leavetime")
                        .HasColumnType("TEXT");

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);
                    
                    // Required, with a 256-character limit, the same limit used by the ImageSrc
                    // columns on the log tables.
                    b.Property<string>("VideoUrl")
                        .IsRequired()
                        .HasColumnName("videourl")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    // An index on each foreign key, used by the cascades at 1503 and 1509 and by
                    // lookups from either parent.
                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("RoomStructId");

                    b.ToTable("leavevideo");
                });

            // The table that Up changes. Its block includes KernelVersion and SoftwareVersion, so
            // the model agrees with the schema after Up has run.
            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("Code")
                        .HasColumnName("code")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("IntercomLoginToken")
                        .HasColumnName("intercomlogintoken")
                        .HasColumnType("TEXT")
                        .HasMaxLength(500);

                    b.Property<string>("IntercomUserId")
                        .HasColumnName("intercomuserid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<bool>("IsOnline")
                        .HasColumnName("isonline")
                        .HasColumnType("INTEGER");

                    // Mirrors the column added at 19: optional, TEXT, 300 characters. The property
                    // name KernelVersion maps to the lower-case column name.
                    b.Property<string>("KernelVersion")
                        .HasColumnName("kernelversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // Required, but this table has no unique index on LocalIp, so two rows here
                    // may hold the same address string.
                    b.Property<string>("LocalIp")
                        .IsRequired()
                        .HasColumnName("localip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("Num")
                        .HasColumnName("num")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Mirrors the column added at 25. Removing this property from the model
                    // without a matching migration would make EF Core plan to drop the column on
                    // the next diff.
                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<bool>("UseIntercom")
                        .HasColumnName("useintercom")
                        .HasColumnType("INTEGER");

                    // The key and the two non-unique indexes, on CreateTime and on RoomStructId.
                    // RoomStructId also backs the cascade from roomstruct at 1518.
                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("roomentrancemachine");
                });

            // The room structure: each node names its parent through ParentId, giving a tree of
            // named nodes. No relationship is declared on ParentId, so deleting a node does not
            // cascade to its child nodes at the database level. Many tables cascade from
            // RoomStruct itself.
            modelBuilder.Entity("Domain.Models.RoomStruct", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // FullName allows 50 characters. The indoor alarm log stores a copy field of
                    // up to 100 characters.
                    b.Property<string>("FullName")
                        .IsRequired()
                        .HasColumnName("fullname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // A bool stored as INTEGER. The schema does not tie it to whether the node has
                    // children.
                    b.Property<bool>("IsRoom")
                        .HasColumnName("isroom")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.Property<string>("LicenseCode")
                        .HasColumnName("licensecode")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20);

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20);

                    b.Property<string>("NickName")
                        .HasColumnName("nickname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20);

                    // Required, so even a top-level node must store some ParentId string. Which
                    // value marks the root is up to the application.
                    b.Property<string>("ParentId")
                        .IsRequired()
                        .HasColumnName("parentid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Optional text of at most 40 characters, stored without any transformation by
                    // the schema.
                    b.Property<string>("UnlockPassword")
                        .HasColumnName("unlockpassword")
                        .HasColumnType("TEXT")
                        .HasMaxLength(40);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    // The plain index on ParentId duplicates the leading column of the unique
                    // index at 1143. Either one can serve a lookup of a node's children.
                    b.HasIndex("ParentId");

                    // Sibling names must be unique. For example, two children named "1" under the
                    // same parent fail, while "1" under two different parents is allowed.
                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

            // System settings in t_sys_config. Only the primary key is declared, so the schema
            // alone does not limit the table to one row.
            modelBuilder.Entity("Domain.Models.SysConfig", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Address (up to 120 characters), Name and Tel are the only required columns
                    // besides the key and the time stamps.
                    b.Property<string>("Address")
                        .IsRequired()
                        .HasColumnName("address")
                        .HasColumnType("TEXT")
                        .HasMaxLength(120);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("CurrentIp")
                        .HasColumnName("currentip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("Dns")
                        .HasColumnName("dns")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // FaceScheme is an int code. The schema does not constrain its values.
                    b.Property<int>("FaceScheme")
                        .HasColumnName("facescheme")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Gateway")
                        .HasColumnName("gateway")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<bool>("IsReportPolice")
                        .HasColumnName("isreportpolice")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // A plain int with no range check. The table itself places no time limit on
                    // log rows.
                    b.Property<int>("LogsRetainDays")
                        .HasColumnName("logsretaindays")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RemoteCommunityId")
                        .HasColumnName("remotecommunityid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RemoteIntercomUserIdFormat")
                        .HasColumnName("remoteintercomuseridformat")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Allows 200 characters, longer than the other Remote columns at 50.
                    b.Property<string>("RemoteIotAuthorization")
                        .HasColumnName("remoteiotauthorization")
                        .HasColumnType("TEXT")
                        .HasMaxLength(200);

                    // Network fields such as StartIP, SubnetMask, Gateway and Dns are optional
                    // strings of at most 50 characters. No format is checked by the schema.
                    b.Property<string>("StartIP")
                        .HasColumnName("startip")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("SubnetMask")
                        .HasColumnName("subnetmask")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("Tel")
                        .IsRequired()
                        .HasColumnName("tel")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnName("useremoteintercom")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

            // Named files in the template table. FileUri is required and allows 300 characters.
            // There is no CreateTime index and no foreign key.
            modelBuilder.Entity("Domain.Models.Template", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnName("fileuri")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.ToTable("template");
                });

            // Upgrade packages stored with a file URL, a checksum text, a package name and a
            // version. None of these columns is indexed, so the schema does not stop two rows from
            // sharing the same package and version.
            modelBuilder.Entity("Domain.Models.UpgradePackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required text of at most 50 characters. Its value is not checked by the
                    // schema.
                    b.Property<string>("FileMd5")
                        .IsRequired()
                        .HasColumnName("filemd5")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("FileUrl")
                        .IsRequired()
                        .HasColumnName("fileurl")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.Property<string>("PackageName")
                        .IsRequired()
                        .HasColumnName("packagename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // An int beside the required VersionName text. Any ordering by version relies
                    // on this integer column.
                    b.Property<int>("VersionCode")
                        .HasColumnName("versioncode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VersionName")
                        .IsRequired()
                        .HasColumnName("versionname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.ToTable("upgradepackage");
                });

            // Login accounts in t_sys_userinfo. Most columns here use a u_ prefix, while
            // createtime and lastmodifytime do not. Queries written by hand must use these exact
            // names.
            modelBuilder.Entity("Domain.Models.UserInfo", b =>
                {
                    // The primary key column here is u_id, not id as on every other table.
                    b.Property<string>("Id")
                        .HasColumnName("u_id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // Required, unique through the index at 1371, and limited to 15 characters. A
                    // second account with the same name fails on insert.
                    b.Property<string>("Account")
                        .IsRequired()
                        .HasColumnName("u_account")
                        .HasColumnType("TEXT")
                        .HasMaxLength(15);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Creater")
                        .HasColumnName("u_creater")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("EMail")
                        .HasColumnName("u_email")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // A non-nullable flag stored as 0 or 1 in INTEGER.
                    b.Property<bool>("Enable")
                        .HasColumnName("u_enable")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Mobile")
                        .HasColumnName("u_mobile")
                        .HasColumnType("TEXT")
                        .HasMaxLength(15);

                    b.Property<string>("Name")
                        .HasColumnName("u_name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(20);

                    // Optional text of at most 50 characters. The schema stores the value as
                    // given.
                    b.Property<string>("Password")
                        .HasColumnName("u_password")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("Account")
                        .IsUnique();

                    b.HasIndex("CreateTime");

                    b.ToTable("t_sys_userinfo");
                });

            // The second pass over the entities declares the foreign keys. Each HasOne passes null
            // as the navigation, so only a key column links the tables, with no navigation
            // property. Every relationship below uses cascade delete, so deleting a parent row
            // also deletes its dependents.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    // Required and cascading: deleting an announcement removes its indoor publish
                    // rows. Inserting a row whose AnnouncementId matches no announcement fails the
                    // foreign key check.
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting a RoomStruct node removes the indoor publish rows that point at it,
                    // even if the announcement remains.
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The same two-sided cascade as 1379, but toward entrance devices instead of room
            // nodes.
            modelBuilder.Entity("Domain.Models.AnnouncementPublish", b =>
                {
                    b.HasOne("Domain.Models.Announcement", null)
                        .WithMany()
                        .HasForeignKey("AnnouncementId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting an entrancemachine row removes the publish rows for that device. A
                    // device deleted through the cascade at 1437 triggers this removal as well.
                    b.HasOne("Domain.Models.EntranceMachine", null)
                        .WithMany()
                        .HasForeignKey("EntranceMachineId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The only relationship without IsRequired, matching the nullable column at 373. Rows
            // with NULL RoomStructId are not checked and never cascade.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a RoomStruct node removes its callingmachine rows.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a House removes all of its Card rows. Because Card.Data is unique, the
            // freed card values can then be assigned to another House.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a RoomStruct node removes its entrancemachine rows, which in turn cascade
            // at 1402, 1464 and 1503. For example, removing one node with two devices also removes
            // every publish, house link and video row for both devices.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a House removes its Face rows.
            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a House removes its Fingerprint rows.
            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The link row is removed when either its entrance device or its House is deleted.
            // Inserting a link to a device or House that does not exist fails.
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

            // The link row is removed when either its House or its RoomStruct node is deleted.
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

            // Deleting a RoomStruct node removes its indoormachine rows.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // A video row is reachable by two cascade paths: directly from RoomStruct, and through
            // entrancemachine, which itself cascades from RoomStruct. Deleting the node removes it
            // either way.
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

            // Deleting a RoomStruct node removes its roomentrancemachine rows, together with any
            // version strings stored in the columns that Up adds.
            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
        }
    }
}
