/*
 * Multi-channel alarm unit attached to a room structure, with a LAN intercom IP, a channel count,
 * a required name and an extension number. It has the same LocalIp, RoomStructId and IsOnline
 * shape as IndoorMachine. It does not override Equals, so two instances compare by reference.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Models
{
    ///<summary>多路报警机</summary>
    public class MultiChannelAlarm: IEntity, IStringIdable, ILocalIntercomable, IRoomStructable
    {
        /// <summary>
        /// The string key of up to 50 characters has no Required attribute or default.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 所属房间
        /// </summary>
        [Required(ErrorMessage = "请先选择所结构")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        /// <summary>
        /// 局域网对讲IP
        /// </summary>        
        [StringTrimFlag]
        [Required(ErrorMessage = "局域网对讲ip不能为空")]
        [StringLength(50)]
        public string LocalIp { get; set; }

        /// <summary>
        /// The online flag starts false.
        /// </summary>
        public bool IsOnline { get; set; }


        /// <summary>
        /// 报警通道数
        /// </summary>
        public int Channels { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// [NotMapped] keeps LocalNetwork out of the database, so it is null unless code sets it.
        /// </summary>
        [NotMapped]
        public LocalNetwork LocalNetwork { get; set; }

        /// <summary>
        /// The extension number is optional text of up to 50 characters and is not trimmed.
        /// </summary>
        [StringLength(50)]
        public string Num { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// LastModifyTime is initialized at construction, like CreateTime.
        /// </summary>
        public DateTime LastModifyTime { get; set; } = DateTime.Now;


    }
}
