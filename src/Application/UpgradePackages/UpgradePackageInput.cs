using Domain;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.UpgradePackages
{
    /// <summary>
    /// 升级包输入
    /// </summary>
    public class UpgradePackageInput
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public int VersionCode { get; set; }

        /// <summary>
        /// 版本名字
        /// </summary>
        [StringLength(50), Required, StringTrimFlag]
        public string VersionName { get; set; } = null!;

        /// <summary>
        /// 升级包名
        /// </summary>
        [StringLength(50), Required, StringTrimFlag]
        public string PackageName { get; set; } = null!;

        /// <summary>
        /// 文件md5
        /// </summary>
        [Required, StringLength(50)]
        public string FileMd5 { get; set; } = null!;

        /// <summary>
        /// 文件链接
        /// </summary>
        [StringLength(256), Required]
        public string FileUrl { get; set; } = null!;

        /// <summary>
        /// 生效时间
        /// </summary>
        public DateTime? EffectTime { get; set; }
    }
}
