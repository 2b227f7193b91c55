/*
 * Publish record that sends an announcement to one room structure and stores only the two ids and
 * a creation time.
 */
namespace Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class AnnouncementIndoorPublish : IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required(ErrorMessage = "请选择公告")]
        [StringLength(50)]
        public string AnnouncementId { get; set; }

        /// <summary>
        /// Required like AnnouncementId, but without a custom error message.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
