using System;
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    [DbContext(typeof(SqlDbContext))]
    [Migration("20201030091220_systemconfig_autoUpgrade")]
    partial class systemconfig_autoUpgrade
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.0-rc.2.20475.6");

            modelBuilder.Entity("Domain.Logs.AlarmLog", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("AlarmTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("alarmtime");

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

                    b.HasIndex("CreateTime");

                    b.ToTable("_alarmlog");
                });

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

                    b.Property<DateTime?>("HandleTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("handletime");

                    b.Property<string>("Handler")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("handler");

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

                    b.Property<double?>("Similarity")
                        .HasColumnType("REAL")
                        .HasColumnName("similarity");

                    b.Property<double?>("Temperature")
                        .HasColumnType("REAL")
                        .HasColumnName("temperature2");

                    b.Property<DateTime>("UnlockTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocktime");

                    b.Property<int>("UnlockType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("unlocktype");

                    b.Property<decimal?>("__Temperature__")
                        .HasColumnType("TEXT")
                        .HasColumnName("temperature");

                    b.HasKey("Id");

                    b.HasIndex("CreateTime");

                    b.ToTable("_unlocklog");
                });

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

                    b.HasIndex("AnnouncementId");

                    b.HasIndex("CreateTime");

                    b.HasIndex("RoomStructId");

                    b.ToTable("announcementindoorpublish");
                });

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

                    b.HasIndex("EntranceMachineId");

                    b.HasIndex("HouseId", "EntranceMachineId")
                        .IsUnique();

                    b.ToTable("houseentrancemachine");
                });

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

                    b.HasIndex("ParentId", "Name")
                        .IsUnique();

                    b.ToTable("roomstruct");
                });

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

                    b.Property<int>("UpgradePackageProtectDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("upgradepackageprotectdays")
                        .HasDefaultValue(2);

                    b.Property<bool>("UseRemoteIntercom")
                        .HasColumnType("INTEGER")
                        .HasColumnName("useremoteintercom");

                    b.Property<string>("__CurrentIp__")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("currentip");

                    b.HasKey("Id");

                    b.ToTable("t_sys_config");
                });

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
