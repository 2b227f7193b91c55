using Domain;
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.EntranceMachines
{
    public class EntranceMachineEdit
    {

        /// <summary>
        /// 设备类型
        /// </summary>
        public EntranceMachineType MachineType { get; set; }

      
        /// <summary>
        /// 名称, 仅是为了业务人员方便的备注性名称
        /// </summary>
        [StringLength(50), Required(ErrorMessage = "名称不能为空"), StringTrimFlag]
        public string Name { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        [StringLength(50), Required(ErrorMessage = "登录账号不能为空"), StringTrimFlag]
        public string LoginAccount { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        [StringLength(50), Required(ErrorMessage = "登录密码不能为空"), StringTrimFlag]
        public string LoginPassword { get; set; }

        /// <summary>
        /// 门口机IP
        /// </summary>
        [StringLength(50), StringTrimFlag, RegularExpression("^\\d+\\.\\d+\\.\\d+\\.\\d+$")] //新增机型时,允许为空!对于双向门口机可以作为客户端登录服务端
        public string LocalIp { get; set; }

        /// <summary>
        /// 白天待机视频时长, 单位是: 分钟, 值域: 0-15, 0没有待机视频
        /// </summary>
        [Range(0, 15)]
        public int MediaDay { get; set; } = 1;

        /// <summary>
        /// 夜间待机视频时长, 单位是: 分钟, 值域: 0-15, 0默认统一使用白天的播放时长
        /// </summary>
        [Range(0, 15)]
        public int MediaNight { get; set; }
        /// <summary>
        /// 夜间开始时间, 小时部分, 值域: 0-23
        /// </summary>
        [Range(0, 23)]
        public int NightStartHour { get; set; }

        /// <summary>
        /// 门口机夜间结束时间, 小时部分, 值域: 0-23
        /// </summary>
        [Range(0, 23)]
        public int NightEndHour { get; set; }


        /// <summary>
        /// 门口机自动重启时间, 每天的几点钟, 值域: 0-23, -1不启用自动重启功能
        /// </summary>
        [Range(-1, 23)]
        public int RestartTime { get; set; } = 3;

        /// <summary>
        /// 系统密码, 来自门口机,长度: 6
        /// </summary>
        [StringLength(6)]
        public string SystemPwd { get; set; } = "159357";

        /// <summary>
        /// 围墙机开锁密码,长度: 6, 2019-07-30,从门口机挪到围墙机; 说情形:业主在自家阳台,可以打开单元附近的围墙机开锁密码. 2021-08-09 ,改为房屋共享密码. 2021-08-23
        /// </summary>
        [StringLength(6)]
        public string SharePwd { get; set; } = "111111";

        /// <summary>
        /// 来电响铃时长, 单位是: 秒, 业主机没有接电话,对于围墙门口机,等响铃自动结束
        /// </summary>
        [Range(0, 7)]
        public int Bell { get; set; } = 5;

        /// <summary>
        /// 提示音量
        /// </summary>
        [Range(0, 5)]
        public int Volume { get; set; } = 4;
        /// <summary>
        /// 允许使用密码开锁
        /// </summary>
        public bool UseUnlockByPassword { get; set; }

        /// <summary>
        /// 允许使用门卡开锁
        /// </summary>
        public bool UseUnlockByNoValidate { get; set; }

        /// <summary>
        /// 允许使用手机蓝牙开锁
        /// </summary>
        public bool UseUnlockByBluetooth { get; set; }

        /// <summary>
        /// 是否使用对讲功能
        /// </summary>
        public bool UseIntercom { get; set; } 
        /// <summary>
        ///使用SIP协议进行对讲呼叫
        /// </summary>
        public bool UseIntercomSip { get; set; }

        /// <summary>
        /// 启用表类开门超时告警
        /// </summary>
        public bool UseSwitchingTimeoutAlarm { get; set; }

        /// <summary>
        /// 开门超时告警的延迟,单位:秒
        /// </summary>
        [Range(1, 255)]
        public int SwitchingTimeoutAlarmDelay { get; set; } = 120;

        /// <summary>
        /// 启用防拆报警
        /// </summary>
        public bool UseTamperAlarm { get; set; } = true;

        /// <summary>
        /// 使用屏幕保护
        /// </summary>
        public bool UseScreenSaver { get; set; } = true;

        /// <summary>
        /// 屏幕保护延迟时间
        /// </summary>
        public int ScreenSaverDelay { get; set; }




    }

    public class EntranceMachineInput : EntranceMachineEdit
    {

        /// <summary>
        /// 对应的房屋结构Id
        /// </summary>
        [StringLength(50), Required(ErrorMessage = "所属结构Id不能为空")]
        public string RoomStructId { get; set; }




    }
}
