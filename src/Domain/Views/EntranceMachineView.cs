/*
 * Read model for an entrance machine. It repeats the entity's device, intercom, media, alarm and
 * unlock settings and adds the name and full name of its room structure. It implements
 * IVersionable so that kernel and software versions can be read the same way as on the entity.
 */
using Domain;
using Domain.Enums;
using System;

namespace Domain.Views
{
    [Serializable]
    public class EntranceMachineView : IVersionable
    {
        public string EM_Id { get; set; }

        public EntranceMachineType MachineType { get; set; }

        public string Name { get; set; }      
        
        public string RoomStructId { get; set; }

        public string LoginAccount { get; set; }

        public string LoginPassword { get; set; }
        public bool IsOnline { get; set; }

        public DateTime CreateTime { get; set; }
        public DateTime LastModifyTime { get; set; }
    
        public string Num { get; set; }

        public string Code { get; set; }

        public string LocalIp { get; set; }
             
        public string IntercomUserId { get; set; }

        public string IntercomLoginToken { get; set; }

        public string KernelVersion { get; set; }

        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Ring tone index in the 0–7 list documented on EntranceMachine.Bell.
        /// </summary>
        public int Bell { get; set; }

        /// <summary>
        /// Day and night media mode codes use the list documented on EntranceMachine.MediaDay and
        /// MediaNight.
        /// </summary>
        public int MediaDay { get; set; }

        public int MediaNight { get; set; }

        public int NightStartHour { get; set; }

        public int NightEndHour { get; set; }

        /// <summary>
        /// Same -1 to 23 range as the entity's RestartTime.
        /// </summary>
        public int RestartTime { get; set; }

        public int SwitchingTimeoutAlarmDelay { get; set; }

        /// <summary>
        /// Device and share passwords are carried in the view as plain strings of up to six
        /// characters.
        /// </summary>
        public string SystemPwd { get; set; }

        public string SharePwd { get; set; }

        public int Volume { get; set; }

        public int ScreenSaverDelay { get; set; }

        public bool UseUnlockByPassword { get; set; }

        public bool UseUnlockByNoValidate { get; set; }

        public bool UseUnlockByBluetooth { get; set; }

        public bool UseIntercom { get; set; }

        public bool UseIntercomSip { get; set; }

        public bool UseTamperAlarm { get; set; }

        public bool UseSwitchingTimeoutAlarm { get; set; }

        public bool UseScreenSaver { get; set; }

        /// <summary>
        /// StructName and FullName come from the joined room structure, not from the machine.
        /// </summary>
        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
