/*
 * Access card belonging to a household. It stores the card number, the algorithm mode used to read
 * it and an optional expiry date; CardView adds the household's name and address.
 */
namespace Domain.Models
{
    using Domain.Enums;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class Card : IEntity, IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required(ErrorMessage = "请选择户主")]
        [StringLength(50)]
        public string HouseId { get; set; }

        /// <summary>
        /// EnumDataType validation rejects integers that are not defined members of AlgMode.
        /// </summary>
        [EnumDataType(typeof(AlgMode))]
        public AlgMode AlgMode { get; set; }

        /// <summary>
        /// The card number is required, up to 50 characters and flagged for trimming.
        /// </summary>
        [Required(ErrorMessage = "卡号不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Data { get; set; }

        /// <summary>
        /// Null means no expiry date is stored.
        /// </summary>
        public DateTime? ExpiredDate { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;
    }
}
