using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 门禁机类型
    /// </summary>
    public enum EntranceMachineType
    {
        /// <summary>
        /// 门口机(可视)
        /// </summary>
        [Display(Name = "门口机")]
        Door = 0,
        /// <summary>
        /// 门禁机(可视)
        /// </summary>
        [Display(Name = "门禁机")]
        Guard = 1
    }
}
