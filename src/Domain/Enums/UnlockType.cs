using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 开锁方式
    /// </summary>

    public enum UnlockType
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Display(Name = "未知")]
        UnKnow = 0,
        /// <summary>
        /// 刷卡
        /// </summary>
        [Display(Name = "刷卡")]
        Card = 1,
        /// <summary>
        /// 密码
        /// </summary>
        [Display(Name = "密码")]
        PassWord = 2,
        /// <summary>
        /// 手机
        /// </summary>
        [Display(Name = "手机")]
        Mobile = 3,
        /// <summary>
        /// 蓝牙
        /// </summary>
        [Display(Name = "蓝牙")]
        BlueTooth = 4,
        /// <summary>
        /// 按键
        /// </summary>
        [Display(Name = "按键")]
        Keys = 5,
        /// <summary>
        /// 人脸
        /// </summary>
        [Display(Name = "人脸")]
        Face = 6,
        /// <summary>
        /// 指纹
        /// </summary>
        [Display(Name = "指纹")]
        Finger = 7,
        /// <summary>
        /// DTMF
        /// </summary>
        [Display(Name = "DTMF")]
        DTMF = 8,
        /// <summary>
        /// 访客密码开锁
        /// </summary>
        [Display(Name = "访客密码")]
        RandPwd = 9,

        /// <summary>
        /// 呼叫中心
        /// </summary>
        [Display(Name = "呼叫中心")]
        Calling = 10,
        /// <summary>
        /// 室内机开锁
        /// </summary>
        [Display(Name = "室内机")]
        Indoor = 11,
        /// <summary>
        /// 二维码
        /// </summary>
        [Display(Name = "二维码")]
        QrCode = 12
    }
}
