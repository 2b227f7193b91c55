using Core;
using System;

namespace Application.AutoUpgrades
{
    /// <summary>
    /// 自动更新配置
    /// </summary>
    public class AutoUpgraderOptions : IConfigureOptions
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 间隔时间
        /// 默认1小时
        /// </summary>
        public TimeSpan Interval { get; set; } = TimeSpan.FromHours(1d);

        /// <summary>
        /// 远程地址
        /// </summary>
        public Uri Address { get; set; }
    }
}
