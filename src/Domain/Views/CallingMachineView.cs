/*
 * Read model for a calling machine combined with its room structure's name and full name. It
 * carries the login credentials, the LAN IP and the online state.
 */
using System;
using System.Runtime.CompilerServices;

namespace Domain.Views
{
    [Serializable]
    public class CallingMachineView
    {
        public string CM_Id { get; set; }

        public string RoomStructId { get; set; }

        public string Name { get; set; }

        public string LoginAccount { get; set; }

        public string LoginPassword { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        public string LocalIp { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }

        public bool IsOnline { get; set; }
    }
}
