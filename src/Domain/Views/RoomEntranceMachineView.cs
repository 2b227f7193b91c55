/*
 * Read model for an in-room entrance machine with its structure names. It carries the network,
 * intercom and night-hour settings and implements IVersionable for kernel and software versions.
 */
namespace Domain.Views
{
    using Domain;
    using System;
    using System.Runtime.CompilerServices;

    public class RoomEntranceMachineView : IVersionable
    {
        public string RM_ID { get; set; }

        public string RoomStructId { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        public string LocalIp { get; set; }

        public bool IsOnline { get; set; }

        public string Num { get; set; }

        public string Code { get; set; }
        /// <summary>
        /// Intercom flag and user id only; unlike EntranceMachineView, this view has no login
        /// token.
        /// </summary>
        public bool UseIntercom { get; set; }

        public string IntercomUserId { get; set; }

        public string KernelVersion { get; set; }

        public string SoftwareVersion { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The night window hours follow the 0–23 range used on EntranceMachine.
        /// </summary>
        public int NightStartHour { get; set; }

        public int NightEndHour { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
