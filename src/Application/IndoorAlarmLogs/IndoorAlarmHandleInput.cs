using Domain.Enums;
using System.ComponentModel.DataAnnotations;


namespace Application.IndoorAlarmLogs
{
    /// <summary>
    /// 室内机报警处理输入参数
    /// </summary>
    public class IndoorAlarmHandleInput 
    {
        /// <summary>
        /// 室内机id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string MachineId { get; set; }

        /// <summary>
        /// 处理的报警id
        /// </summary>
        [Required]
        [StringLength(50)]
        public string AlarmLogId { get; set; }

        /// <summary>
        /// 处理者
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Handler { get; set; }
    }
}
