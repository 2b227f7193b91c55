/*
 * Review status: unreviewed is 0 (the enum default), passed is 1, rejected is 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum AuditState
    {
        [Display(Name = "未审核")]
        None = 0,
        [Display(Name = "已通过")]
        Pass = 1,
        [Display(Name = "不通过")]
        NotPass = 2
    }
}
