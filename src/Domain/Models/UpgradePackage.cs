/*
 * Upgrade package for entrance machines. It holds a numeric VersionCode, a display VersionName, a
 * package name, the archive's MD5, a download URL and an optional EffectTime. Because VersionCode
 * is an int, 10 orders after 9, whereas the strings "10" and "9" would order the other way. A null
 * EffectTime means no effect time has been set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    /// <summary>
    /// 门口机升级包
    /// </summary>
    public class UpgradePackage : IEntity, IStringIdable
    {
        /// <summary>
        /// The string key of up to 50 characters has no Required attribute or default.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public int VersionCode { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>        
        [Required]
        [StringLength(50)]
        [StringTrimFlag]
        public string VersionName { get; set; }

        /// <summary>
        /// 升级包名称
        /// </summary>        
        [Required]
        [StringLength(50)]
        [StringTrimFlag]
        public string PackageName { get; set; }

        /// <summary>
        /// 压缩包Md5
        /// </summary>
        [Required]
        [StringLength(50)]
        public string FileMd5 { get; set; }

        /// <summary>
        /// 更新文件下载地址
        /// </summary>
        [Required]
        [StringLength(256)]
        public string FileUrl { get; set; }

        /// <summary>
        /// 生效时间
        /// </summary>
        public DateTime? EffectTime { get; set; }


        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// LastModifyTime, like CreateTime, has no initializer and stays DateTime.MinValue until
        /// assigned.
        /// </summary>
        public DateTime LastModifyTime { get; set; }




    }
}
