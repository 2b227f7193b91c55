/*
 * Record of a backup file, referenced by a URI of up to 256 characters and optionally tied to a
 * room structure.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace Domain.Models
{
    public class BackupPackage : IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [StringLength(50)]
        public string RoomStructId { get; set; }

        [Required]
        [StringLength(256)]
        public string FileUri { get; set; }

        /// <summary>
        /// Unlike most entities here it has no default, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
