/*
 * Read model for an announcement published to a room structure, carrying the announcement title
 * plus structure names alongside the publish row's own Id and time.
 */
namespace Domain.Views
{
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class AnnouncementIndoorPublishView
    {
        public string AP_Id { get; set; }

        public string AnnouncementId { get; set; }

        public string RoomStructId { get; set; }

        public DateTime CreateTime { get; set; }

        public string Title { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }
    }
}
