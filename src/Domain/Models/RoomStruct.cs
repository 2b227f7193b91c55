/*
 * Node in a room-structure tree. It has a short Name, a longer FullName, a ParentId link, an
 * IsRoom flag, an optional unlock password, a nickname and a license code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    ///<summary>房屋结构</summary>
    public class RoomStruct : IEntity, IStringIdable
    {
        /// <summary>
        /// Constant Id value; compare Id or ParentId against it instead of repeating the literal.
        /// </summary>
        public const string RootId = "RS0";

        /// <summary>
        /// The key of up to 50 characters is the value other nodes store in ParentId.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// Name is trimmed and limited to 20 characters, while FullName allows 50.
        /// </summary>
        [StringLength(20)]
        [Required]
        [StringTrimFlag]
        public string Name { get; set; }

        /// <summary>
        /// FullName is capped at 50, so it always fits IndoorAlarmLog.RoomStructFullName, which
        /// allows 100.
        /// </summary>
        [StringLength(50)]
        [Required]
        public string FullName { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets "" pass while null still fails, so a node with no parent holds
        /// the empty string from the initializer.
        /// </summary>
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        public string ParentId { get; set; } = string.Empty;

        /// <summary>
        /// IsRoom defaults to false, so a node counts as a room only when it is set explicitly.
        /// </summary>
        public bool IsRoom { get; set; }

        /// <summary>
        /// The unlock password is optional, capped at 40 characters and not trimmed.
        /// </summary>
        [StringLength(40)]
        public string UnlockPassword { get; set; }

        /// <summary>
        /// 辅助名称
        /// </summary>
        [StringLength(20)]
        public string NickName { get; set; }

        /// <summary>
        /// 许可编码
        /// </summary>
        [StringLength(20)]
        [StringTrimFlag]
        public string LicenseCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;
    }
}
