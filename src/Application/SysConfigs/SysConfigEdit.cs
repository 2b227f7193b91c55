using Domain;
using Domain.Enums;
using QMapper;
using System.ComponentModel.DataAnnotations;


namespace Application.SysConfigs
{
    /// <summary>
    /// 系统配置项修改
    /// </summary>
    public class SysConfigEdit
    {
        /// <summary>
        /// 社区名称
        /// </summary>
        [Required(ErrorMessage = "社区名称不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Name { get; set; } = default!;

        /// <summary>
        /// 社区联系地址
        /// </summary>
        [Required(ErrorMessage = "社区联系地址不能为空")]
        [StringLength(120)]
        [StringTrimFlag]
        public string Address { get; set; } = default!;

        /// <summary>
        /// 社区联系电话
        /// </summary>
        [Required(ErrorMessage = "社区联系电话不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Tel { get; set; } = default!;

        /// <summary>
        /// 采用的人脸识别系统
        /// </summary>
        [Required]
        public FaceScheme FaceScheme { get; set; } = default!;

        /// <summary>
        /// 识别起始IP地址
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        [Required]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string StartIP { get; set; } = default!;

        /// <summary>
        /// 子网掩码
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        [Required]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string SubnetMask { get; set; } = default!;

        /// <summary>
        /// 网关
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        [Required]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string Gateway { get; set; } = default!;

        /// <summary>
        /// DNS域名服务
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        [Required]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string Dns { get; set; } = default!;

        /// <summary>
        /// 跳过的IP段
        /// </summary>
        [StringTrimFlag]
        public string? SkipIPRanges { get; set; }

        /// <summary>
        /// 自动报警上报给物业
        /// </summary>
        [Required]
        public bool IsReportPolice { get; set; }

        /// <summary>
        /// 自动更新
        /// </summary>
        public bool AutoUpgrade { get; set; }

        /// <summary>
        /// 升级包保护期天数
        /// </summary>
        [Range(1, 30)]
        public int UpgradePackageProtectDays { get; set; }

        /// <summary>
        /// 日志保留天数
        /// </summary>
        [Range(1, 365)]
        public int LogsRetainDays { get; set; } = 90;
    }
}
