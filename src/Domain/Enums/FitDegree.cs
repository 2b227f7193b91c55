/*
 * Fit modes for displayed media: original size 0, auto-fit 1 (the default in both media DTOs),
 * fill screen 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 适应度
    /// </summary>
    public enum FitDegree
    {
        [Display(Name = "原始大小")]
        none = 0,
        [Display(Name = "自动填充")]
        contain = 1,
        [Display(Name = "满屏填充")]
        fill = 2
    }

}
