using System.IO;

namespace HostApp
{
    /// <summary>
    /// 数据保护密钥
    /// </summary>
    static class DataProtectionKey
    {
        /// <summary>
        /// 密钥的存放目录
        /// </summary>
        public static DirectoryInfo Directory { get; } = new DirectoryInfo("keys");
    }
}
