using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 门禁使用范围
    /// </summary>
    public enum ElevatorScope
    {
        /// <summary>
        /// 任意楼层
        /// </summary>
        [Display(Name = "任意楼层")]
        Any = 0,
        /// <summary>
        /// 自己所在的楼层
        /// </summary>
        [Display(Name = "居住的楼层")]
        SelfFloor = 1,
        /// <summary>
        /// 禁止使用
        /// </summary>
        [Display(Name = "禁止使用")]
        None = 2
    }
}
