/*
 * Join record that links one house to one entrance machine it may unlock. Both Ids are required
 * and capped at 50 characters, and the validation messages are in Chinese.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    /// <summary>
    /// [Serializable] permits runtime serialization of the link rows.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 房屋(户)-可开锁门口机 关系
    /// </summary>
    public class HouseEntranceMachine : IStringIdable
    {
        /// <summary>
        /// The key of up to 50 characters has no Required attribute or default, so it must be set
        /// before saving.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 户主Id
        /// </summary>
        [Required(ErrorMessage = "请选择户主")]
        [StringLength(50)]
        public string HouseId { get; set; }

        /// <summary>
        /// 门口机Id
        /// </summary>
        [Required(ErrorMessage = "请选择门口机")]
        [StringLength(50)]
        public string EntranceMachineId { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

    }
}
