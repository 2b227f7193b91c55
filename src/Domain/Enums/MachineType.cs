using System.ComponentModel.DataAnnotations;
using Domain.Models;

namespace Domain.Enums
{
    /// <summary>
    /// 设备类型
    /// </summary>

    public enum MachineType
    {
        /// <summary>
        /// 门口机
        /// </summary>
        [Display(Name = "门口机")]
        [MachineType(typeof(EntranceMachine))]
        EM = 0,
        /// <summary>
        /// 保安机
        /// </summary>
        [Display(Name = "保安机")]
        [MachineType(typeof(CallingMachine))]
        CM = 1,
        /// <summary>
        /// 室内机
        /// </summary>
        [Display(Name = "室内机")]
        [MachineType(typeof(IndoorMachine))]
        IM = 2,
        /// <summary>
        /// 户门口机
        /// </summary>
        [Display(Name = "户门口机")]
        [MachineType(typeof(RoomEntranceMachine))]
        RM = 3,
        /// <summary>
        /// 多路报警器
        /// </summary>
        [Display(Name = "多路报警器")]
        [MachineType(typeof(MultiChannelAlarm))]
        MA = 4
    }
}
