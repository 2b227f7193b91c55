/*
 * Named template that points to a file path. Both the name (trimmed, up to 50 characters) and the
 * path (up to 300 characters) are required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    /// <summary>
    /// 模板
    /// </summary>
    public class Template: IStringIdable
    {
        /// <summary>
        /// The string key of up to 50 characters has no Required attribute. CreateTime below has no
        /// default either, so it stays DateTime.MinValue until set.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        [Required]
        [StringLength(50)]
        [StringTrimFlag]
        public string Name { get; set; }

        /// <summary>
        /// 模板文件路径
        /// </summary>        
        [Required]
        [StringLength(300)]
        public string FileUri { get; set; }

        /// <summary>
        /// 创间时间
        /// </summary>
        public DateTime CreateTime { get; set; }

    }
}
