/*
 * Calling machine entity placed in a room structure. It stores login credentials, a LAN intercom
 * IP, an online flag and firmware versions. Two instances are equal when their Ids match, which
 * lets sets and dictionaries treat copies loaded from different queries as one machine.
 */
namespace Domain.Models
{
    using Domain;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class CallingMachine : IEntity, IStringIdable, ILocalIntercomable, IRoomStructable, IVersionable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required(ErrorMessage = "所属结构不能为空")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        [Required(ErrorMessage = "名称不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Name { get; set; }

        [Required(ErrorMessage = "登录账号不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LoginAccount { get; set; }

        [Required(ErrorMessage = "登录密码不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LoginPassword { get; set; }

        [Required(ErrorMessage = "局域网对讲ip不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string LocalIp { get; set; }
        public bool IsOnline { get; set; }
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;

        [StringLength(300)]
        // 内核版本
        public string KernelVersion { get; set; }

        [StringLength(300)]
        // 软件版本
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Not mapped to a column, so it is never saved or loaded and must be filled in at runtime.
        /// </summary>
        [NotMapped]
        public LocalNetwork LocalNetwork {get; set;}

        /// <summary>
        /// The hash uses only Id, in line with Equals; a null Id hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (Id != null)
                return Id.GetHashCode();
            else
                return 0;
        }

        /// <summary>
        /// Only another CallingMachine with the same Id is equal, because the as-cast gives null
        /// for other types. Two unsaved machines that both have a null Id compare equal, since null
        /// == null is true for strings.
        /// </summary>
        public override bool Equals(object obj)
        {
            var cm = obj as CallingMachine;
            if (cm != null)
                return cm.Id == Id;
            else
                return false;
        }
    }
}
