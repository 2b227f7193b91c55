/*
 * Entrance machine entity holding identity, credentials, LAN and remote intercom data, firmware
 * versions and the device settings grouped under call, media and setup. The constructor gives
 * every new machine a full set of default settings, so a created row starts with valid values.
 * Range attributes bound the numeric settings, and equality and hashing go by Id only, like
 * CallingMachine.
 */
namespace Domain.Models
{
    using Domain;
    using Domain.Enums;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class EntranceMachine : IEntity, IStringIdable, IIotable, ILocalIntercomable, IRemoteIntercomable, IRoomStructable, IVersionable
    {
        [StringLength(50)]
        public string Id { get; set; }

        public EntranceMachineType MachineType { get; set; }

        [Required(ErrorMessage = "名称不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Name { get; set; }

        [Required(ErrorMessage = "所属结构Id不能为空")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        [Required(ErrorMessage = "登录账号不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LoginAccount { get; set; }

        [Required(ErrorMessage = "登录密码不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LoginPassword { get; set; }

        /// <summary>
        /// Required has no effect on a non-nullable bool; the constructor starts the value at
        /// false.
        /// </summary>
        [Required(ErrorMessage = "是否在线不能为空")]
        public bool IsOnline { get; set; }

        [StringLength(50)]
        public string Num { get; set; }

        [StringLength(50)]
        public string Code { get; set; }

        [Required(ErrorMessage = "局域网对讲ip不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LocalIp { get; set; }

        /// <summary>
        /// Runtime-only network data that is excluded from the database mapping, as on
        /// CallingMachine.
        /// </summary>
        [NotMapped]
        public LocalNetwork LocalNetwork { get; set; }

        [StringLength(50)]
        public string IntercomUserId { get; set; }

        /// <summary>
        /// The login token may be up to 500 characters, longer than the 50 allowed for the intercom
        /// user id.
        /// </summary>
        [StringLength(500)]
        public string IntercomLoginToken { get; set; }

        [StringLength(300)]
        // 内核版本
        public string KernelVersion { get; set; }

        [StringLength(300)]
        // 软件版本
        public string SoftwareVersion { get; set; }

        [StringLength(50)]
        public string Type { get; set; }

        // ==============================呼叫==============================
        [Range(0, 7)]
        // 响铃声（0 sweet，1 concise，2 classical，3 happy，4 roundMusicBox，5 loudFunnyAlarm，6 longBell，7 happyRingtone）
        public int Bell { get; set; }

        // ==============================影音==============================
        [Range(0, 15)]
        // 白天影音（0 无，1 本地视频，2 本地图片，3 自定义视频，4 自定义图片，5 云视频，6 云图片，7 云直播，8 自定义直播，9 云相册，10 外部直读， 11 云媒体，12 自定义媒体）
        public int MediaDay { get; set; }

        [Range(0, 15)]
        // 夜间影音（0 无，1 本地视频，2 本地图片，3 自定义视频，4 自定义图片，5 云视频，6 云图片，7 云直播，8 自定义直播，9 云相册，10 外部直读， 11 云媒体，12 自定义媒体）
        public int MediaNight { get; set; }

        /// <summary>
        /// Start and end hours of the night media window, each in 0–23; both default to 0.
        /// </summary>
        [Range(0, 23)]
        // 夜间影音开始时间
        public int NightStartHour { get; set; }

        [Range(0, 23)]
        // 夜间影音结束时间
        public int NightEndHour { get; set; }

        // ==============================设置==============================
        [Range(-1, 23)]
        // 自动重启时间
        public int RestartTime { get; set; }

        /// <summary>
        /// Delay for the switching timeout alarm, valid from 1 to 255; the constructor sets 120,
        /// inside that range.
        /// </summary>
        [Range(1, 255)]
        // 开关状态超时报警延时时间
        public int SwitchingTimeoutAlarmDelay { get; set; }

        // 系统密码
        [StringLength(6)]
        [StringTrimFlag]
        public string SystemPwd { get; set; }

        // 共享密码
        [StringLength(6)]
        [StringTrimFlag]
        public string SharePwd { get; set; }

        // 音量
        [Range(0, 5)]
        public int Volume { get; set; }

        // 屏保延时时间
        public int ScreenSaverDelay { get; set; } = 30;

        // 密码开锁是否有效
        public bool UseUnlockByPassword { get; set; }

        // 免验证开锁是否有效
        public bool UseUnlockByNoValidate { get; set; }

        // 蓝牙开锁是否有效
        public bool UseUnlockByBluetooth { get; set; }

        // 对讲是否有效
        public bool UseIntercom { get; set; }

        // 对讲是否启用Sip协议对讲
        public bool UseIntercomSip { get; set; }

        // 防拆报警是否有效
        public bool UseTamperAlarm { get; set; }

        // 超时报警是否有效
        public bool UseSwitchingTimeoutAlarm { get; set; }

        // 屏保是否有效
        public bool UseScreenSaver { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;

        /// <summary>
        /// The property initializers run before this body, so CreateTime, LastModifyTime and
        /// ScreenSaverDelay are already set here. The body fixes the rest of the defaults: for
        /// example Bell 5 is loudFunnyAlarm, and MediaDay 11 is cloud media in the list commented
        /// above. Every unlock method and both intercom flags start off. UseTamperAlarm,
        /// UseSwitchingTimeoutAlarm and UseScreenSaver are not assigned, so they stay false.
        /// </summary>
        public EntranceMachine()
        {
            this.Bell = 5;
            this.MediaDay = 11;
            this.MediaNight = 0;
            this.NightStartHour = 0;
            this.NightEndHour = 0;
            this.RestartTime = 3;
            this.SwitchingTimeoutAlarmDelay = 120;
            this.SystemPwd = "159357";
            this.SharePwd = "111111";
            this.Volume = 4;
            this.IsOnline = false;
            this.UseUnlockByBluetooth = false;
            this.UseUnlockByNoValidate = false;
            this.UseUnlockByPassword = false;
            this.UseIntercom = false;
            this.UseIntercomSip = false;
        }

        /// <summary>
        /// Hash and equality use only Id, as in CallingMachine; a null Id hashes to 0, and two
        /// machines with a null Id compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (Id != null)
                return Id.GetHashCode();
            else
                return 0;
        }

        public override bool Equals(object obj)
        {
            var em = obj as EntranceMachine;
            if (em != null)
                return em.Id == Id;
            else
                return false;
        }
    }
}
