/*
 * Read model for a link between a household and a room structure, carrying the structure's name
 * and full name.
 */
namespace Domain.Views
{
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class HouseRoomView
    {
        public string HR_ID { get; set; }

        public string HouseId { get; set; }

        public string RoomStructId { get; set; }

        public DateTime CreateTime { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
