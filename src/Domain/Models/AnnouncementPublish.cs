/*
 * Publish record that sends an announcement to one entrance machine; AnnouncementPublishView joins
 * it with announcement and machine details.
 */
namespace Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class AnnouncementPublish : IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required(ErrorMessage = "请选择公告")]
        [StringLength(50)]
        public string AnnouncementId { get; set; }

        /// <summary>
        /// Both ids are required and limited to 50 characters, matching the Id lengths of
        /// Announcement and EntranceMachine.
        /// </summary>
        [Required(ErrorMessage = "请选择门口机")]
        [StringLength(50)]
        public string EntranceMachineId { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
