// Stand-in for the update server that AutoUpgradeService asks (AutoUpgraderOptions:Address):
//   GET /upgrade/latest       -> {code, message, data: {fileUrl, versionName, createTime}} for the newest package file
//   GET /upgrade/files/{name} -> the package file
// The packages are the files directly in Upgrade:Folder (default "packages", relative to the working directory).
// Newest = highest version found in the file name (first "n.n[.n[.n]]", as InstallPackage.GetVersion reads it),
// then latest write time; versionName is the file name without extension, createTime its last write time (UTC).
// An empty or missing folder is answered code 1 (Fail) with a message.
using System.Text.RegularExpressions;

namespace Servers
{
    /// <summary>
    /// 自动升级的升级包服务器替身
    /// </summary>
    public class UpgradeServer
    {
        private readonly string folder;

        /// <summary>
        /// 自动升级的升级包服务器替身
        /// </summary>
        public UpgradeServer(IConfiguration configuration)
        {
            this.folder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(configuration["Upgrade:Folder"] ?? "packages"));
        }

        /// <summary>
        /// 注册路由
        /// </summary>
        public void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet("/upgrade/latest", this.Latest);
            endpoints.MapGet("/upgrade/files/{name}", this.Download);
        }

        /// <summary>
        /// 最新的升级包信息
        /// </summary>
        private IResult Latest(HttpRequest request)
        {
            var file = Directory.Exists(this.folder) == false ? null : new DirectoryInfo(this.folder).GetFiles()
                .OrderByDescending(item => GetVersion(item.Name))
                .ThenByDescending(item => item.LastWriteTimeUtc)
                .FirstOrDefault();

            if (file == null)
            {
                return Results.Json(new { code = 1, message = $"no package in {this.folder}", data = (object?)null });
            }

            var data = new
            {
                fileUrl = $"{request.Scheme}://{request.Host}/upgrade/files/{Uri.EscapeDataString(file.Name)}",
                versionName = Path.GetFileNameWithoutExtension(file.Name),
                createTime = file.LastWriteTimeUtc
            };
            return Results.Json(new { code = 0, message = (string?)null, data });
        }

        /// <summary>
        /// 下载升级包
        /// </summary>
        private IResult Download(string name)
        {
            var file = new FileInfo(Path.Combine(this.folder, name));
            if (file.DirectoryName != this.folder || file.Exists == false)
            {
                return Results.NotFound();
            }
            return Results.File(file.FullName, "application/octet-stream", file.Name);
        }

        /// <summary>
        /// 从文件名读取版本，没有时为0.0.0
        /// </summary>
        private static Version GetVersion(string name)
        {
            return Version.TryParse(Regex.Match(name, @"\d+\.\d+(\.\d+){0,2}").Value, out var version) ? version : new Version(0, 0, 0);
        }
    }
}
