using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// 报警日志
        /// </summary>
        [Display(Name = "报警日志")]
        AlarmLog = 0,

        /// <summary>
        /// 对讲日志 
        /// </summary>
        [Display(Name = "对讲日志")]
        IntercomLog = 1,

        /// <summary>
        /// 开锁日志
        /// </summary>
        [Display(Name = "开锁日志")]
        UnlockLog = 2
    }
}
