/*
 * Record of one debug log file from a machine, stored in table _DebugLog, pairing the machine with
 * a log date and a required file URI of up to 256 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Logs
{
    [CleanLogs]
    [Table("_DebugLog")]
    public class DebugLog : IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required]
        [StringLength(50)]
        public string MachineId { get; set; }

        [StringLength(50)]
        public string MachineName { get; set; }

        public DateTime LogDate { get; set; }

        [Required]
        [StringLength(256)]
        public string FileUri { get; set; }

        /// <summary>
        /// CreateTime is filled with local time when the object is built, but LogDate has no
        /// initializer and stays DateTime.MinValue unless it is set.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

    }
}
