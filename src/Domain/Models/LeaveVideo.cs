using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{

    /// <summary>
    /// 离开视频模型
    /// </summary>
    public class LeaveVideo : IStringIdable
    {
        /// <summary>
        /// ID
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 门口机ID
        /// </summary>
        [Required]
        [StringLength(50)]
        public string EntranceMachineId { get; set; }

        /// <summary>
        /// 房间ID
        /// </summary>
        [Required]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        /// <summary>
        /// 视频URl
        /// </summary>
        [Required]
        [StringLength(256)]
        public string VideoUrl { get; set; }


        /// <summary>
        /// 离开时间
        /// </summary>
        public DateTime LeaveTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

    }
}
