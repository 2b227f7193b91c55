/*
 * Saves log snapshot images to a secure web-file directory and purges old ones. SaveAsFileAsync
 * returns the stored file's Uri, the type the log services' UpdateImageAsync methods take, and
 * DeleteImagesAsync is a cleanup pass over that same directory.
 */
using Application.WwwFiles;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Application.Logs
{
    /// <summary>
    /// 日志图片服务
    /// </summary>
    public class LogImageService : ScopedApplicationService
    {
        private readonly WwwSecureFileService fileService;
        private readonly ILogger<LogImageService> logger;

        public LogImageService(WwwSecureFileService fileService, ILogger<LogImageService> logger)
        {
            this.fileService = fileService;
            this.logger = logger;
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="imageStream"></param>
        /// <returns></returns>
        public async Task<Uri> SaveAsFileAsync(Stream imageStream)
        {
            // Every image is stored with a ".jpg" extension whatever the stream holds.
            var file = await this.fileService.SaveAsFileAsync(WwwFileService.LogImageDirectory, imageStream, ".jpg");
            return file.FileUri;
        }

        /// <summary>
        /// 删除超过指定日期的图片
        /// </summary>
        /// <param name="retainDays">删除早于此天数的图片</param>
        /// <returns></returns>
        public async Task DeleteImagesAsync(int retainDays)
        {
            var root = this.fileService.CombinePath(WwwFileService.LogImageDirectory);
            if (Directory.Exists(root) == false)
            {
                return;
            }

            // Yielding lets the caller resume before the synchronous directory scan runs.
            await Task.Yield();
            foreach (var file in Directory.EnumerateFiles(root))
            {
                try
                {
                    var info = new FileInfo(file);
                    // Age is measured from creation time and compared strictly: with retainDays 7,
                    // a file 7.5 days old is deleted and one exactly 7 days old is kept. Only
                    // files directly in the directory are scanned.
                    if ((DateTime.Now - info.CreationTime).TotalDays > retainDays)
                    {
                        this.logger.LogInformation($"删除过期日志图片: {info.Name}");
                        info.Delete();
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one file is logged and the loop moves on to the next file.
                    this.logger.LogInformation(ex.Message);
                }
            }
        }
    }
}
