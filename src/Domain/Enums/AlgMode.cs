/*
 * Card reading mode: read only the ID number (0, the enum default) or use the absolute-time
 * algorithm (1).
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum AlgMode
    {
        /// <summary>
        /// 读取身份证上的身份id号
        /// </summary>
        [Display(Name = "只读取Id号")]
        IdOnly = 0,
        /// <summary>
        /// 绝对时间算法
        /// </summary>
        [Display(Name = "绝对时间算法")]
        绝对时间算法 = 1
    }
}
