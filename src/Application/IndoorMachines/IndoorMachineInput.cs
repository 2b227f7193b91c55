/*
 * Carries the input for registering an indoor machine: the required id of its room, an optional
 * local IP, and whether it is the master, with both strings capped at 50 characters.
 */
using Domain;
using System.ComponentModel.DataAnnotations;

namespace Application.IndoorMachines
{
    public class IndoorMachineInput
    {
        /// <summary>
        /// 房号
        /// </summary>
        [Required(ErrorMessage = "请先选择所在房间")]
        [StringLength(50)]
        public string RoomStructId { get; set; }


        /// <summary>
        /// 本机IP
        /// </summary>
        [StringTrimFlag]
        [StringLength(50)]
        public string LocalIp { get; set; }

        /// <summary>
        /// 是否为主机，不是主机就是从机
        /// </summary>
        public bool IsMaster { get; set; }
    }
}
