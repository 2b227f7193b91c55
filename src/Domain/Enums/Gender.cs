/*
 * Gender with display names: undisclosed 0, which is also the enum default, female 1, male 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 性别
    /// </summary>
    public enum Gender
    {
        [Display(Name = "保密")]
        保密 = 0,
        [Display(Name = "女")]
        Female = 1,
        [Display(Name = "男")]
        Male = 2
    }
}
