using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 报警类型
    /// </summary>

    public enum AlarmType
    {
        /// <summary>
        /// 防拆
        /// </summary>
        [Display(Name = "防拆")]
        Dismantle = 1,
        /// <summary>
        /// 关门异常
        /// </summary>
        [Display(Name = "关门异常")]
        CloseException = 2,
    }
}
