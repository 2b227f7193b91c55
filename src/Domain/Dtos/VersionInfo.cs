/*
 * Device version report that satisfies IVersionable: kernel and software versions are marked
 * StringTrimFlag and capped at 300 characters each, and a MAC address string is capped at 50.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Dtos
{
    public class VersionInfo : IVersionable
    {
        /// <summary>
        /// 内核版本
        /// </summary>
        [StringLength(300)]
        [StringTrimFlag]
        public string KernelVersion { get; set; }

        /// <summary>
        /// 软件版本
        /// </summary>
        [StringLength(300)]
        [StringTrimFlag]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// MAC地址
        /// </summary>
        [StringLength(50)]
        public string MacAddress { get; set; }
    }
}
