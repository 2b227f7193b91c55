// Stand-in for Microsoft.Web.Administration (IIS management). IIS is not available here:
// creating a ServerManager throws PlatformNotSupportedException, which the callers treat as "IIS not installed".
namespace Microsoft.Web.Administration
{
    /// <summary>
    /// IIS管理器
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        /// <summary>
        /// 站点
        /// </summary>
        public IReadOnlyList<Site> Sites { get; } = Array.Empty<Site>();

        /// <summary>
        /// 打开本机的IIS配置，此处总是抛出PlatformNotSupportedException
        /// </summary>
        public ServerManager()
        {
            throw new PlatformNotSupportedException("本机没有IIS");
        }

        /// <summary>
        /// 提交修改
        /// </summary>
        public void CommitChanges()
        {
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// IIS站点
    /// </summary>
    public sealed class Site
    {
        /// <summary>
        /// 站点名
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 站点的应用
        /// </summary>
        public IReadOnlyList<Application> Applications { get; } = Array.Empty<Application>();

        /// <summary>
        /// 停止站点
        /// </summary>
        public void Stop()
        {
        }
    }

    /// <summary>
    /// 站点的应用
    /// </summary>
    public sealed class Application
    {
        /// <summary>
        /// 虚拟目录
        /// </summary>
        public IReadOnlyList<VirtualDirectory> VirtualDirectories { get; } = Array.Empty<VirtualDirectory>();
    }

    /// <summary>
    /// 虚拟目录
    /// </summary>
    public sealed class VirtualDirectory
    {
        /// <summary>
        /// 物理路径
        /// </summary>
        public string? PhysicalPath { get; set; }
    }
}
