/*
 * Read model for an indoor machine together with its room structure names. It includes the master
 * flag, the online state and the kernel and software versions exposed through IVersionable.
 */
namespace Domain.Views
{
    using Domain;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class IndoorMachineView : IVersionable
    {
        public string IM_ID { get; set; }

        public string RoomStructId { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        public string LocalIp { get; set; }

        public bool IsMaster { get; set; }

        public bool IsOnline { get; set; }

        public string KernelVersion { get; set; }

        public string SoftwareVersion { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
