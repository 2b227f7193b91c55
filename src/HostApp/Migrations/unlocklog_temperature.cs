/*
 * Adds a nullable temperature column to the _unlocklog table and a nullable remotecommunityname
 * column to the t_sys_config table, and records the full SQLite model
 * that results. EF Core runs Up when the database is brought forward to this step and Down when it
 * is rolled back before it. BuildTargetModel is not called by Up or Down. It describes every
 * table, column, index and foreign key as they stand once Up has run, and it names entities by
 * string rather than by class. All entity column blocks come first, and the foreign keys between
 * them are declared in a second pass at the end, once every entity they refer to exists.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Domain;
using System;
namespace HostApp.Migrations
{
    /// <summary>
    /// Ties this step to SqlDbContext, so it only applies to databases managed through that
    /// context. Migrations are ordered by the id string in the Migration attribute, and that same
    /// id is written to the migrations history table once Up succeeds, which is how a later run
    /// knows to skip it.
    /// </summary>
    [DbContext(typeof(SqlDbContext))]
    [Migration("20200305063834_unlocklog_temperature")]
    public class unlocklog_temperature : Migration
    {
        /// <summary>
        /// Makes two schema changes. Because the new columns are nullable, existing rows need no
        /// default value and read back with a null temperature or community name, and code that
        /// still writes rows without them keeps working.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No column type is given, so the provider picks one from decimal; the target model
            // below records that choice as TEXT, so SQLite holds each reading as text. Sorting or
            // comparing the column in raw SQL therefore compares strings: "100.1" orders before
            // "36.5" because '1' comes before '3'.
            migrationBuilder.AddColumn<decimal>(
                name: "temperature",
                table: "_unlocklog",
                nullable: true);

            // The remote community's name, kept beside its id; at most 50 characters in the model.
            migrationBuilder.AddColumn<string>(
                name: "remotecommunityname",
                table: "t_sys_config",
                maxLength: 50,
                nullable: true);
        }

        /// <summary>
        /// Reverses Up by removing the same columns from the same tables. The table and column names
        /// must match those in Up exactly, and any temperatures and community names stored since Up
        /// ran are gone once it completes.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "temperature",
                table: "_unlocklog");

            migrationBuilder.DropColumn(
                name: "remotecommunityname",
                table: "t_sys_config");
        }

        /// <summary>
        /// Describes the whole model as it stands after Up: for each entity its columns, key and
        /// indexes, then the relationships between entities. It writes no data. Keep it consistent
        /// with Up, because this is the model state EF Core associates with this step.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Metadata only: records the EF Core version the model was described with and creates
            // nothing in the database.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.0");

            // Alarm records raised by devices. Like every log table in this model, it declares no
            // foreign key: MachineId is required text but is not linked to a machine row, so
            // deleting a machine leaves its alarms in place, and MachineName is a separate column
            // whose value stays on the row after the machine row is gone.
            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    // Every entity uses a text Id of at most 50 characters as its primary key. No
                    // value generation is declared for it, so the caller must set Id before
                    // inserting, and inserting an Id that already exists fails on the primary key.
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    // On SQLite, DateTime values are held as TEXT written year first, so text
                    // order matches time order. The CreateTime indexes across these tables
                    // therefore serve date range filters and newest-first sorting.
                    b.Property<DateTime>("AlarmTime")
                        .HasColumnName("alarmtime")
                        .HasColumnType("TEXT");

                    // Stored as a plain INTEGER; the schema puts no limit on which numbers may
                    // appear here.
                    b.Property<int>("AlarmType")
                        .HasColumnName("alarmtype")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // The declared column type is plain TEXT, and SQLite does not enforce a length
                    // on it. Limits such as 256 here live in the model only, and the database
                    // itself accepts longer values.
                    b.Property<string>("ImageSrc")
                        .HasColumnName("imagesrc")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    // IsRequired makes the column NOT NULL; text properties without it, such as
                    // MachineName below, accept null.
                    b.Property<string>("MachineId")
                        .IsRequired()
                        .HasColumnName("machineid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("MachineName")
                        .HasColumnName("machinename")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    // A non-unique index, so any number of alarms may share the same CreateTime.
                    b.HasIndex("CreateTime");

                    b.ToTable("_alarmlog");
                });

            // Alarms tied to a room node rather than a machine. RoomStructId and
            // RoomStructFullName are both required but neither is a foreign key, so the row keeps
            // the values it was written with even if that room node is later renamed or deleted.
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

                    // Nullable, unlike CreateTime, so a row can exist with no HandleTime. Handler
                    // is optional too, and the schema does not tie the two together, so either can
                    // be set without the other.
                    b.Property<DateTime?>("HandleTime")
                        .HasColumnName("handletime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Handler")
                        .HasColumnName("handler")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RoomStructFullName")
                        .IsRequired()
                        .HasColumnName("roomstructfullname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(100);

                    // Plain required text, not linked to RoomStruct, so the database accepts any
                    // value here, including one that matches no room node.
                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_indooralarmlog");
                });

            // Call records. BeginTime and EndTime are required, while UnlockTime further down is
            // nullable, so a row can describe a call that has no unlock time.
            modelBuilder.Entity("Domain.Logs.IntercomLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("BeginTime")
                        .HasColumnName("begintime")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("EndTime")
                        .HasColumnName("endtime")
                        .HasColumnType("TEXT");

                    // HouseAddress allows 150 characters in the model here, while
                    // House.HouseAdress allows 50; the two are separate columns and nothing in the
                    // schema links them.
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

                    // A nullable DateTime, so the column holds either a time or null; UnlockLog's
                    // UnlockTime below, by contrast, is required.
                    b.Property<DateTime?>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_intercomlog");
                });

            // The table that Up changes. HouseId here is optional text with no foreign key, so an
            // unlock row can exist with no house at all and survives the deletion of the house it
            // names.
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

                    // A nullable bool stored as INTEGER has three states: null, 0 for false and 1
                    // for true. A SQL filter for 0 does not match rows holding null, so null must
                    // be tested for separately.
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
                    
                    // The property this step adds: a nullable decimal whose column type is TEXT,
                    // matching the column Up creates. Rows written before Up ran read back with
                    // Temperature as null.
                    b.Property<decimal?>("Temperature")
                        .HasColumnName("temperature")
                        .HasColumnType("TEXT");

                    // Required here, so every unlock row has a time.
                    b.Property<DateTime>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    // A plain INTEGER; the schema accepts any number here.
                    b.Property<int>("UnlockType")
                        .HasColumnName("unlocktype")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

            // Notice text. Title and TextContent are both required, capped at 50 and 250 in the
            // model. Where a notice is published is not stored on this row; it is stored in the
            // two link tables that follow.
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

            // Links one announcement to one room node. There is no unique index on the pair, so
            // the same announcement can be linked to the same room node more than once. The
            // separate index on each key serves lookups from either side, and both keys cascade on
            // delete (see the relationship blocks at the end).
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

                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

            // Same shape for entrance machines: each row pairs an announcement with an entrance
            // machine, again with no uniqueness over the pair, and deleting either end removes the
            // row.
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

                    b.HasIndex("EntranceMachineId");

                    b.ToTable("announcementpublish");
                });

            // Among the tables that link to RoomStruct, this is the only one where the link is
            // optional. A backup row may have no RoomStructId, and such a row is untouched when
            // room nodes are deleted. A row that has a value is deleted along with its room node.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required, so every backup row names a file location; the schema does not
                    // check that the file exists.
                    b.Property<string>("FileUri")
                        .IsRequired()
                        .HasColumnName("fileuri")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    b.Property<string>("RoomStructId")
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("backuppackage");
                });

            // A device tied to one required room node. The unique indexes on LocalIp and
            // LoginAccount make inserting a second calling machine with an IP or account already
            // held by another calling machine fail. Uniqueness holds only within this table, so an
            // entrance machine may hold the same IP.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // A non-null bool stored as 0 or 1, so every row has a value; it is never
                    // null.
                    b.Property<bool>("IsOnline")
                        .HasColumnName("isonline")
                        .HasColumnType("INTEGER");

                    // Optional text; KernelVersion and SoftwareVersion each allow 300 characters
                    // in the model.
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

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

            // A card credential owned by one house. Data is required and unique across the whole
            // table. Inserting a second card whose Data equals an existing one fails even when
            // HouseId differs, so one card value can belong to only one house.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("AlgMode")
                        .HasColumnName("algmode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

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

                    // The uniqueness check uses SQLite's default binary comparison, so values that
                    // differ only in letter case, such as "ab12" and "AB12", count as different
                    // and may both be stored.
                    b.HasIndex("Data")
                        .IsUnique();

                    // Non-unique, so a house may own any number of cards.
                    b.HasIndex("HouseId");

                    b.ToTable("card");
                });

            // The widest device record. It has required identity fields (Name, LocalIp,
            // LoginAccount, LoginPassword, RoomStructId) plus many int and bool settings. Because
            // those settings are value types they are NOT NULL, so every row holds a number, or 0
            // or 1, for each of them and never null.
            modelBuilder.Entity("Domain.Models.EntranceMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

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

                    // Optional text with the largest cap in this entity, 500 in the model;
                    // IntercomUserId next to it is also optional, so a machine row may carry
                    // neither.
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

                    // NightStartHour and NightEndHour are independent INTEGER columns. The schema
                    // does not check that they fall within 0 to 23, or which of the two is larger.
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

                    // SharePwd and SystemPwd are capped at 6 in the model only; as with every TEXT
                    // column here, SQLite stores longer values too.
                    b.Property<string>("SharePwd")
                        .HasColumnName("sharepwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6);

                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

                    // This delay and the UseSwitchingTimeoutAlarm flag below are separate columns,
                    // so the schema keeps a delay value even while the flag is 0.
                    b.Property<int>("SwitchingTimeoutAlarmDelay")
                        .HasColumnName("switchingtimeoutalarmdelay")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SystemPwd")
                        .HasColumnName("systempwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6);

                    b.Property<bool>("UseIntercom")
                        .HasColumnName("useintercom")
                        .HasColumnType("INTEGER");

                    // UseIntercom and UseIntercomSip are independent flags; the schema allows
                    // UseIntercomSip to be 1 while UseIntercom is 0.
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

                    // As in CallingMachine, LocalIp and LoginAccount are each unique among
                    // entrance machines, and an insert that repeats either one fails.
                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    // Non-unique, so one room node may hold many entrance machines; this index
                    // also serves the cascade lookup when a room node is deleted.
                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

            // Face data owned by one house. Data is required and has no maximum length at all,
            // unlike Fingerprint's 1000. FaceId is a 64-bit INTEGER with no index and no
            // uniqueness, so two rows may share a FaceId and lookups by it read the whole table.
            modelBuilder.Entity("Domain.Models.Face", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnName("data")
                        .HasColumnType("TEXT");

                    // Nullable, so a face row may carry no ExpiredData value at all.
                    b.Property<DateTime?>("ExpiredData")
                        .HasColumnName("expireddata")
                        .HasColumnType("TEXT");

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

            // Fingerprint data for one house. Data is required and capped at 1000 in the model.
            // Unlike Card, Data has no unique index, so the same value can be stored twice,
            // including for different houses.
            modelBuilder.Entity("Domain.Models.Fingerprint", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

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

            // Resident record and the parent of cards, faces, fingerprints and the
            // HouseEntranceMachine and HouseRoom links; deleting a house cascades to rows in all
            // five tables. Name, capped at 10 in the model, is the only required text, and its
            // index is non-unique, so two residents may share a name.
            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("AuditState")
                        .HasColumnName("auditstate")
                        .HasColumnType("INTEGER");

                    // Not nullable, so every row stores a date; if the caller sets none, the C#
                    // default DateTime value is written.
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

                    // A non-null flag beside the optional CloudAccount and CloudId; the schema
                    // does not require those two to be set when the flag is 1.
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

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("TEXT")
                        .HasMaxLength(10);

                    b.Property<string>("Nation")
                        .HasColumnName("nation")
                        .HasColumnType("TEXT")
                        .HasMaxLength(10);

                    // Held as a single TEXT value; the database does not parse or validate its
                    // contents as JSON, so a malformed value is stored as given.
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

                    b.HasIndex("Name");

                    b.ToTable("house");
                });

            // Many-to-many link between houses and entrance machines. Unlike most tables, it has
            // no CreateTime index.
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

                    b.HasIndex("EntranceMachineId");

                    // A house can be linked to a given entrance machine only once. Inserting the
                    // pair (H, E) a second time fails, while (H, E2) and (H2, E) are accepted.
                    // Because the composite index starts with HouseId it also serves lookups by
                    // house alone, and lookups by machine use the single-column index above.
                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

            // Many-to-many link between houses and room nodes, following the same pattern as
            // HouseEntranceMachine.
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

                    b.HasIndex("RoomStructId");

                    // One row per house and room node pair: repeating (H, R) fails. The leading
                    // HouseId column covers lookups by house, and the RoomStructId index above
                    // covers lookups by room node.
                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

            // Indoor unit attached to a required room node; LocalIp is unique among indoor
            // machines. IsMaster is a per-row flag with no uniqueness, so the schema accepts more
            // than one row with IsMaster set to 1 under the same room node.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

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

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("indoormachine");
                });

            // A video tied to both an entrance machine and a room node, both required. The row is
            // removed when either parent is deleted, so deleting a room node removes it directly
            // and also through the entrance machines that cascade from that room node.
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

                    b.Property<string>("VideoUrl")
                        .IsRequired()
                        .HasColumnName("videourl")
                        .HasColumnType("TEXT")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("RoomStructId");

                    b.ToTable("leavevideo");
                });

            // Shares many columns with EntranceMachine (Code, Num, intercom token and user id,
            // versions, UseIntercom) but has no login columns. Its LocalIp has no unique index, so
            // two rows may hold the same IP. No other table in this model refers to it.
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

                    b.Property<string>("Num")
                        .HasColumnName("num")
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

                    b.Property<bool>("UseIntercom")
                        .HasColumnName("useintercom")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("roomentrancemachine");
                });

            // Nodes of a tree, each naming its parent through ParentId. The same table is
            // referenced by the machine, link, video, backup and indoor publish tables, so room
            // nodes sit at the center of the cascade graph declared at the end.
            modelBuilder.Entity("Domain.Models.RoomStruct", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    b.Property<string>("FullName")
                        .IsRequired()
                        .HasColumnName("fullname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<bool>("IsRoom")
                        .HasColumnName("isroom")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("LastModifyTime")
                        .HasColumnName("lastmodifytime")
                        .HasColumnType("TEXT");

                    // Optional, capped at 20 in the model, with no index or uniqueness.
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

                    // Required and indexed, but not declared as a foreign key. The database
                    // accepts any text here, including an Id that matches no row, and deleting a
                    // node does not remove its children. Only the tables that declare a cascade to
                    // RoomStruct lose rows, and only for the deleted node itself.
                    b.Property<string>("ParentId")
                        .IsRequired()
                        .HasColumnName("parentid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("UnlockPassword")
                        .HasColumnName("unlockpassword")
                        .HasColumnType("TEXT")
                        .HasMaxLength(40);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("ParentId");

                    // Sibling names must differ: under parent P a second child named "101" fails,
                    // while "101" under another parent is accepted. The comparison uses SQLite's
                    // default case-sensitive collation, so "a1" and "A1" may be siblings.
                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

            // Settings record in t_sys_config. Address, Name and Tel are required, and the network
            // and remote-service fields are optional. The schema puts no limit on how many rows
            // the table holds and adds no index beyond the key.
            modelBuilder.Entity("Domain.Models.SysConfig", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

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

                    // Any integer is accepted, including 0 or a negative number; the schema sets
                    // no range.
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

                    b.Property<string>("RemoteCommunityName")
                        .HasColumnName("remotecommunityname")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RemoteIntercomUserIdFormat")
                        .HasColumnName("remoteintercomuseridformat")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<string>("RemoteIotAuthorization")
                        .HasColumnName("remoteiotauthorization")
                        .HasColumnType("TEXT")
                        .HasMaxLength(200);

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

                    // A non-null flag stored apart from the optional remote fields above it; the
                    // schema allows it to be 1 while those fields are null.
                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnName("useremoteintercom")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

            // Holds only Id, CreateTime, Name and FileUri, with no index besides the primary key,
            // so Name is not unique and a lookup by name reads the whole table.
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

            modelBuilder.Entity("Domain.Models.UpgradePackage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

                    // Required text, capped at 50 in the model; the schema does not check its
                    // format.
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

                    // An INTEGER, while VersionName is TEXT, and neither is unique nor tied to the
                    // other. Sorting by VersionCode is numeric (10 after 9), whereas sorting by
                    // VersionName compares text ("10.0" before "9.0").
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

            // Account table t_sys_userinfo. Its columns carry a u_ prefix except createtime and
            // lastmodifytime, so raw SQL must use names such as u_id and u_account; the key column
            // here is u_id, not id as in every other table.
            modelBuilder.Entity("Domain.Models.UserInfo", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("u_id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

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

                    b.Property<string>("Password")
                        .HasColumnName("u_password")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    // Unique account text under SQLite's default case-sensitive comparison, so
                    // "Admin" and "admin" may both exist, while a second "admin" fails.
                    b.HasIndex("Account")
                        .IsUnique();

                    b.HasIndex("CreateTime");

                    b.ToTable("t_sys_userinfo");
                });

            // Relationship blocks reopen entities declared above to add their foreign keys. Each
            // HasOne passes null for the navigation and WithMany takes none, so neither class
            // needs a reference property; the link exists only through the key column.
            modelBuilder.Entity("Domain.Models.AnnouncementIndoorPublish", b =>
                {
                    // Cascade means deleting an Announcement deletes its indoor publish rows.
                    // IsRequired makes the link mandatory, matching the NOT NULL AnnouncementId
                    // column.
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

            // Rows here are removed when either their announcement or their entrance machine is
            // deleted. An entrance machine removed by its own room node cascade takes these rows
            // with it.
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

            // Without IsRequired the relationship is optional, matching the nullable RoomStructId.
            // A backup row with null is tied to no room node; one with a value is still deleted
            // along with that node.
            modelBuilder.Entity("Domain.Models.BackupPackage", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a room node deletes its calling machines; nothing else in this model refers
            // to calling machines, so the cascade stops there.
            modelBuilder.Entity("Domain.Models.CallingMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a house deletes its cards; the next two blocks do the same for faces and
            // fingerprints.
            modelBuilder.Entity("Domain.Models.Card", b =>
                {
                    b.HasOne("Domain.Models.House", null)
                        .WithMany()
                        .HasForeignKey("HouseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a room node deletes its entrance machines, which in turn removes their
            // AnnouncementPublish, HouseEntranceMachine and LeaveVideo rows. A single delete can
            // therefore reach three levels: room node, machine, then link rows.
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

            // The link row goes when either side is deleted, but deleting a machine leaves the
            // house, and deleting a house leaves the machine.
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

            // Same two-sided cascade as above: removing a house or a room node removes their
            // HouseRoom rows and nothing beyond them.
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

            // Deleting a room node deletes its indoor machines; no other table in this model
            // refers to them.
            modelBuilder.Entity("Domain.Models.IndoorMachine", b =>
                {
                    b.HasOne("Domain.Models.RoomStruct", null)
                        .WithMany()
                        .HasForeignKey("RoomStructId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // LeaveVideo has two cascade paths. A row goes when its entrance machine is deleted,
            // and also when its room node is deleted, whether or not that node owns the machine.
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

            // The last cascade from room nodes. Across all these blocks, deleting one RoomStruct
            // row directly removes rows in eight tables: AnnouncementIndoorPublish, BackupPackage
            // (when linked), CallingMachine, EntranceMachine, HouseRoom, IndoorMachine, LeaveVideo
            // and RoomEntranceMachine.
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
