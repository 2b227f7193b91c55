using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Application.WwwFiles
{
    /// <summary>
    /// 网站根目录(wwwroot)下的文件服务
    /// 文件保存在wwwroot/{目录}/下，以/{目录}/{文件名}访问
    /// </summary>
    public abstract class WwwFileService
    {
        /// <summary>
        /// 室内机备份包目录
        /// </summary>
        public const string BackupPackageDirectory = "backuppackage";

        /// <summary>
        /// 留言视频目录
        /// </summary>
        public const string LeavevideoDirectory = "leavevideo";

        /// <summary>
        /// 设备调试日志目录
        /// </summary>
        public const string DebugLogDirectory = "debuglog";

        /// <summary>
        /// 日志图片目录
        /// </summary>
        public const string LogImageDirectory = "logimage";

        /// <summary>
        /// 广告媒体目录
        /// </summary>
        public const string MediaDirectory = "media";

        /// <summary>
        /// 室内机主题模板目录
        /// </summary>
        public const string TemplateDirectory = "template";

        /// <summary>
        /// 升级包目录
        /// </summary>
        public const string UpgradePackageDirectory = "upgradepackage";

        /// <summary>
        /// 根目录的物理路径
        /// </summary>
        private readonly string rootPath;

        /// <summary>
        /// 网站根目录下的文件服务
        /// </summary>
        /// <param name="rootPath">根目录</param>
        protected WwwFileService(string rootPath = "wwwroot")
        {
            this.rootPath = Path.GetFullPath(rootPath);
        }

        /// <summary>
        /// 组合为根目录下的物理路径
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public string CombinePath(params string[] paths)
        {
            return Path.Combine(paths.Prepend(this.rootPath).ToArray());
        }

        /// <summary>
        /// 将流保存为目录下的新文件
        /// </summary>
        /// <param name="directory">目录</param>
        /// <param name="stream">文件流</param>
        /// <param name="extension">扩展名，也可以是文件名</param>
        /// <returns></returns>
        public async Task<WwwFile> SaveAsFileAsync(string directory, Stream stream, string extension)
        {
            var fileName = this.CreateFileName() + Path.GetExtension(extension);
            var filePath = this.CombinePath(directory, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);

            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                await stream.CopyToAsync(fileStream);
            }
            return new WwwFile(filePath, new Uri($"/{directory}/{fileName}", UriKind.Relative));
        }

        /// <summary>
        /// 创建不带扩展名的文件名
        /// </summary>
        /// <returns></returns>
        protected abstract string CreateFileName();
    }
}
