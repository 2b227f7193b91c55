using Domain;
using System.ComponentModel.DataAnnotations.Schema;

namespace Application.V1Migrations
{
    /// <summary>
    /// v1的系统配置
    /// 除Id外的属性按名称映射到新版的系统配置
    /// </summary>
    [Table("T_SYS_Config")]
    public class OldSysConfig : IStringIdable
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; } = default!;

        /// <summary>
        /// 本机IP，数值形式，为0表示未配置
        /// </summary>
        public long LocalIp { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string? Address { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string? Tel { get; set; }
    }
}
