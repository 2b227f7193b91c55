/*
 * Single-table system settings stored in T_SYS_Config. They cover community contact details
 * (required and trimmed), remote intercom settings, police reporting, local network values with
 * default strings, auto-upgrade, face scheme and log retention days (30 by default).
 * UseAutoUpgrade is a [NotMapped] twin of the stored AutoUpgrade. __CurrentIp__ is still mapped to
 * column CurrentIp but is hidden from System.Text.Json output. UpgradePackageProtectDays has no
 * initializer, so its value of 0 fails the 1 to 30 Range until it is set.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Domain.Models
{
    ///<summary>系统配置</summary>
    [Serializable]
    [Table("T_SYS_Config")]
    public class SysConfig : IEntity, IStringIdable
    {
        /// <summary>
        /// The string key of up to 50 characters has no Required attribute or default.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Required(ErrorMessage = "社区名称不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Name { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [Required(ErrorMessage = "社区联系地址不能为空")]
        [StringLength(120)]
        [StringTrimFlag]
        public string Address { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [Required(ErrorMessage = "社区联系电话不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Tel { get; set; }

        /// <summary>
        /// 是否启用远程对讲
        /// </summary>
        [Required]
        public bool UseRemoteIntercom { get; set; }

        /// <summary>
        /// 远程对讲的小区Id
        /// </summary>
        [StringLength(50)]
        public string RemoteCommunityId { get; set; }

        /// <summary>
        /// 远程对讲的小区名称
        /// </summary>
        [StringLength(50)]
        public string RemoteCommunityName { get; set; }

        /// <summary>
        /// 远程对讲授权信息
        /// </summary>
        [StringLength(200)]
        public string RemoteIotAuthorization { get; set; }

        /// <summary>
        /// Optional text of up to 50 characters; unlike the contact fields, it is not trimmed.
        /// </summary>
        [StringLength(50)]
        public string RemoteIntercomUserIdFormat { get; set; }

        /// <summary>
        /// 是否报警上传110
        /// </summary>
        [Required]
        public bool IsReportPolice { get; set; }

        /// <summary>
        /// No initializer here, unlike most other entities, so LastModifyTime stays
        /// DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// CreateTime also has no default and stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime CreateTime { get; set; }


        /// <summary>
        /// 本机IP范围开始值
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string StartIP { get; set; }


        /// <summary>
        /// 本机IP 
        /// </summary>
        [Column("CurrentIp")]
        [StringLength(50)]
        [Obsolete("此字段已弃用")]
        [JsonIgnore]
        public string __CurrentIp__ { get; set; }


        /// <summary>
        /// SkipIPRanges has no StringLength, so its length is unbounded; only trimming is applied.
        /// </summary>
        [StringTrimFlag]
        public string SkipIPRanges { get; set; }


        /// <summary>
        /// 是否开启自动升级
        /// </summary>
        [NotMapped]
        public bool UseAutoUpgrade { get; set; }

        /// <summary>
        /// 是否开启自动升级
        /// </summary>
        public bool AutoUpgrade { get; set; }

        /// <summary>
        /// 升级包保护天数
        /// </summary>
        [Range(1, 30)]
        public int UpgradePackageProtectDays { get; set; }

        /// <summary>
        /// 子网掩码
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string SubnetMask { get; set; } = "255.255.0.0";

        /// <summary>
        /// 网关
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string Gateway { get; set; } = "172.16.1.1";


        /// <summary>
        /// DNS
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string Dns { get; set; } = "114.114.114.114";

        /// <summary>
        /// 面容识别系统平台方案
        /// </summary>
        [Required]
        public FaceScheme FaceScheme { get; set; } = FaceScheme.Platform;


        /// <summary>
        /// 自动删除Logs的那些数据
        /// </summary>
        public int LogsRetainDays { get; set; } = 30;
    }
}
