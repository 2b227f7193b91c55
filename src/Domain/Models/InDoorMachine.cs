/*
 * Indoor unit placed in a room structure. It holds its LAN intercom IP, online flag, kernel and
 * software versions, master flag, MAC address and extension number. Equality and hashing both use
 * Id alone, so hash-based collections treat two instances with the same Id as one machine.
 * LocalNetwork is not persisted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Models
{
    ///<summary>室内机</summary>
    [Serializable]
    public class IndoorMachine : IEntity, IStringIdable, ILocalIntercomable, IRoomStructable, IVersionable
    {
        /// <summary>
        /// The string key is used by Equals and GetHashCode, so it should not change while the
        /// object is inside a HashSet or used as a Dictionary key.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 所属房间
        /// </summary>
        [Required(ErrorMessage = "请先选择所在房间")]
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
        /// The online flag starts false and is stored like any other column.
        /// </summary>
        public bool IsOnline { get; set; }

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
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// LastModifyTime is initialized at construction, alongside CreateTime, so both start at
        /// about the same moment.
        /// </summary>
        public DateTime LastModifyTime { get; set; } = DateTime.Now;

        /// <summary>
        /// The master flag defaults to false.
        /// </summary>
        public bool IsMaster { get; set; }

        /// <summary>
        /// The MAC address is optional text of up to 50 characters; its format is not checked here.
        /// </summary>
        [StringLength(50)]
        public string MacAddress { get; set; }


        /// <summary>
        /// 室内机分机号
        /// </summary>
        [StringLength(50)]
        public string Num { get; set; }


        /// <summary>
        /// [NotMapped] keeps this property out of the database, so it is null unless code sets it
        /// in memory.
        /// </summary>
        [NotMapped]
        public LocalNetwork LocalNetwork { get; set; }

        /// <summary>
        /// Returns the hash of Id, or 0 when Id is null, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // For example, two machines with Id "A" produce the same hash, and two machines with
            // null Ids both produce 0.
            return this.Id?.GetHashCode() ?? 0;
        }
        /// <summary>
        /// Overrides Equals so that identity follows the stored Id rather than object reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The pattern match also accepts subclasses and rejects null.
            if (obj is IndoorMachine another)
            {
                // Uses string ==, which compares ordinally and is case-sensitive: "A" and "a"
                // differ, while two null Ids count as equal.
                return another.Id == this.Id;
            }
            // Any object that is not an IndoorMachine compares unequal.
            return false;
        }
    }
}
