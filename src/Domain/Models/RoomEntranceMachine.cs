/*
 * Describes a door machine tied to a room, with its display night hours, firmware versions, local
 * and remote intercom settings and online flag; two instances count as equal when their Id strings
 * match.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Models
{
    [Serializable]
    ///<summary>门口机</summary>
    public class RoomEntranceMachine : IEntity, IStringIdable, IIotable, ILocalIntercomable, IRemoteIntercomable, IRoomStructable, IVersionable
    {
        /// <summary>
        /// Up to 50 characters, and the only value used by Equals and GetHashCode.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 所属房间
        /// </summary>
        [Required(ErrorMessage="请先选择所在房间")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// 亮灰度
        /// </summary>
        [Range(0, 23)]
        public int NightStartHour { get; set; }

        /// <summary>
        /// 灰亮度
        /// </summary>
        [Range(0, 23)]
        public int NightEndHour { get; set; }

        /// <summary>
        /// 内核版本
        /// </summary>
        [StringLength(300)]
        public string KernelVersion { get; set; }

        /// <summary>
        /// 软件版本
        /// </summary>
        [StringLength(300)]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// 是否启用对讲
        /// </summary>
        public bool UseIntercom { get; set; }


        /// <summary>
        /// 分机号
        /// </summary>
        [StringLength(50)]
        public string Num { get; set; }


        /// <summary>
        /// 编号(废弃)
        /// </summary>
        [StringLength(50)]
        public string Code { get; set; }

        /// <summary>
        /// 局域网对讲IP
        /// </summary>
        [StringLength(50)]
        [Required(ErrorMessage = "局域网对讲ip不能为空")]
        [StringTrimFlag]
        public string LocalIp { get; set; }

        public bool IsOnline { get; set; }


        /// <summary>
        /// Not mapped to a column, so it is never loaded from or saved to the database and has to
        /// be filled in by other code.
        /// </summary>
        [NotMapped]
        public LocalNetwork LocalNetwork { get; set; }

        /// <summary>
        /// 远程对讲的用户Id
        /// </summary>
        [StringLength(50)]
        public string IntercomUserId { get; set; }

        /// <summary>
        /// 远程对讲的LoginToken
        /// </summary>
        [StringLength(500)]
        public string IntercomLoginToken { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Like CreateTime it defaults to local time at construction; nothing here refreshes it
        /// when the machine changes.
        /// </summary>
        public DateTime LastModifyTime { get; set; } = DateTime.Now;
        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals, where two null Ids compare equal.
            return this.Id?.GetHashCode() ?? 0;
        }
        public override bool Equals(object obj)
        {
            // Subclass instances also pass this type test, so they can equal a base instance with
            // the same Id.
            if (obj is RoomEntranceMachine another)
            {
                // String == compares ordinally and case sensitively, so "A1" and "a1" are
                // different machines.
                return another.Id == this.Id;
            }
            return false;
        }
    }
}
