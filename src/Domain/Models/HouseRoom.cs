using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    /// <summary>
    /// 房间
    /// </summary>
    public class HouseRoom : IStringIdable
    {
        /// <summary>
        /// 主键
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
        /// 房屋结构Id
        /// </summary>
        [Required(ErrorMessage = "请选择结构")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

    }
}
