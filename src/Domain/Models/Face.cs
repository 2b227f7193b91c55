/*
 * Face record of a household. It stores the face data as required text, a numeric FaceId and an
 * optional expiry in ExpiredData.
 */
namespace Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class Face : IEntity, IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required]
        [StringLength(50)]
        public string HouseId { get; set; }

        /// <summary>
        /// Unsigned numeric id kept separately from the string primary key Id.
        /// </summary>
        public uint FaceId { get; set; }

        /// <summary>
        /// No length limit is declared, unlike the 1000-character limit on Fingerprint.Data.
        /// </summary>
        [Required]
        public string Data { get; set; }

        public DateTime? ExpiredData { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;
    }
}
