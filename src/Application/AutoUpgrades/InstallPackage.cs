/*
 * Describes a remote installer package as returned by the upgrade API and turns its free-form
 * version name into a comparable Version.
 */
using System;
using System.Text.RegularExpressions;

namespace Application.AutoUpgrades
{
    /// <summary>
    /// 安装包
    /// </summary>
    public class InstallPackage
    {
        /// <summary>
        /// 升级包地址
        /// </summary>
        public string fileUrl { get; set; }

        /// <summary>
        /// 版本名
        /// </summary>
        public string versionName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createTime { get; set; }

        /// <summary>
        /// 获取版本
        /// </summary>
        /// <returns></returns>
        public Version GetVersion()
        {
            // Takes the first run of 2 to 4 dot-separated numbers: "v1.2.3-beta" gives "1.2.3".
            // With no match, Value is an empty string, which fails to parse and falls back to
            // 0.0.0.
            var value = Regex.Match(this.versionName, @"\d+\.\d+(\.\d+){0,2}").Value;
            if (Version.TryParse(value, out var version) == false)
            {
                return new Version(0, 0, 0);
            }

            return version;
        }
    }
}
