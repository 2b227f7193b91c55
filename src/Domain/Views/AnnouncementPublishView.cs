/*
 * Read model for an announcement published to one entrance machine. It joins the publish row with
 * the announcement text and the machine's name, number and login account, plus the structure
 * names.
 */
using System;

namespace Domain.Views
{
    public class AnnouncementPublishView
    {
        public string AP_Id { get; set; }

        public string AnnouncementId { get; set; }

        public string EntranceMachineId { get; set; }

        public DateTime CreateTime { get; set; }

        public string Title { get; set; }

        public string TextContent { get; set; }

        public string EmName { get; set; }

        public string Num { get; set; }

        public string LoginAccount { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
