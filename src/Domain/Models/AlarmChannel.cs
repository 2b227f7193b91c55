/*
 * One input channel of a multi-channel alarm device, bound to a room structure and tagged with the
 * kind of indoor alarm it reports.
 */
namespace Domain.Models
{
    using Domain;
    using Domain.Enums;
    using System.ComponentModel.DataAnnotations;

    public class AlarmChannel : IStringIdable, IRoomStructable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [StringLength(50)]
        public string MultiChannelAlarmId { get; set; }

        /// <summary>
        /// Validation requires a room; the message asks the user to select the room first.
        /// </summary>
        [Required(ErrorMessage = "请先选择所在房间")]
        [StringLength(50)]
        public string RoomStructId { get; set; }

        /// <summary>
        /// Index of this input on the device named by MultiChannelAlarmId.
        /// </summary>
        public int ChannelIndex { get; set; }

        public IndoorAlarmType AlarmType { get; set; }
    }
}
