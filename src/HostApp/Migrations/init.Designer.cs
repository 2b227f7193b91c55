using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace HostApp.Migrations
{
    [DbContext(typeof(SqlDbContext))]
    [Migration("20200302000000_init")]
    public partial class init : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.0");

            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<DateTime>("AlarmTime")
                        .HasColumnName("alarmtime")
                        .HasColumnType("TEXT");

                    b.Property<int>("AlarmType")
                        .HasColumnName("alarmtype")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("createtime")
                        .HasColumnType("TEXT");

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

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_alarmlog");
                });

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

                    b.Property<string>("RoomStructId")
                        .IsRequired()
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_indooralarmlog");
                });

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

                    b.Property<DateTime?>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_intercomlog");
                });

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

                    b.Property<DateTime>("UnlockTime")
                        .HasColumnName("unlocktime")
                        .HasColumnType("TEXT");

                    b.Property<int>("UnlockType")
                        .HasColumnName("unlocktype")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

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

                    b.Property<string>("RoomStructId")
                        .HasColumnName("roomstructid")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("backuppackage");
                });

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

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("callingmachine");
                });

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

                    b.HasIndex("Data")
                        .IsUnique();

                    b.HasIndex("HouseId");

                    b.ToTable("card");
                });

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

                    b.Property<string>("SharePwd")
                        .HasColumnName("sharepwd")
                        .HasColumnType("TEXT")
                        .HasMaxLength(6);

                    b.Property<string>("SoftwareVersion")
                        .HasColumnName("softwareversion")
                        .HasColumnType("TEXT")
                        .HasMaxLength(300);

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

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("LoginAccount")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("entrancemachine");
                });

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

            modelBuilder.Entity("Domain.Models.House", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("TEXT")
                        .HasMaxLength(50);

                    b.Property<int>("AuditState")
                        .HasColumnName("auditstate")
                        .HasColumnType("INTEGER");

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

                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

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

                    b.HasIndex("HouseId", "RoomStructId")
                        .IsUnique();

                    b.ToTable("houseroom");
                });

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

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("LocalIp")
                        .IsUnique();

                    b.HasIndex("RoomStructId");

                    b.ToTable("indoormachine");
                });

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

            modelBuilder.Entity("Domain.Models.RoomEntranceMachine", b =>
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

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("roomentrancemachine");
                });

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

                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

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

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnName("useremoteintercom")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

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

                    b.HasIndex("Account")
                        .IsUnique();

                    b.HasIndex("CreateTime");

                    b.ToTable("t_sys_userinfo");
                });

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
