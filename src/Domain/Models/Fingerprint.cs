/*
 * Fingerprint record of a household, holding required template data of up to 1000 characters plus
 * creation and change times.
 */
namespace Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class Fingerprint : IEntity, IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required]
        [StringLength(50)]
        public string HouseId { get; set; }

        [Required]
        [StringLength(1000)]
        public string Data { get; set; }

        /// <summary>
        /// Both timestamps default to the local construction time.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;
    }
}
