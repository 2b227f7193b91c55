using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum AlgMode
    {
        /// <summary>
        /// 读取身份证上的身份id号
        /// </summary>
        [Display(Name = "只读取Id号")]
        IdOnly = 0
    }
}
