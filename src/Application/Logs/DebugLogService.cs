/*
 * Stores a debug log archive uploaded by a device as a file under the web root and records its
 * location together with the uploading machine's identity.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Application.WwwFiles;
using Domain;
using Domain.Logs;
using Principal;

namespace Application.Logs
{
    /// <summary>
    /// 调试日志服务
    /// </summary>
    public class DebugLogService : SqlDbContextService<DebugLog>
    {
        private readonly WwwRootFileService fileService;
        private readonly IUserAccessor userAccessor;

        public DebugLogService(WwwRootFileService fileService, IUserAccessor userAccessor, SqlDbContext db) : base(db)
        {
            this.fileService = fileService;
            this.userAccessor = userAccessor;
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="logStream"></param>
        /// <param name="logDate"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task AddAsync(Stream logStream, DateTime logDate, string fileName)
        {
            // Path.GetExtension returns an empty string for a name such as "log", and
            // IsNullOrEmpty also covers a null result, so such uploads are stored as ".zip";
            // "run.txt" keeps ".txt".
            var extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                extension = ".zip";
            }
            // The file is written before the row is added, so FileUri refers to content already
            // saved; LogDate is the date supplied by the device, while CreateTime is the upload
            // time.
            var file = await fileService.SaveAsFileAsync(WwwFileService.DebugLogDirectory, logStream, extension);
            var log = new DebugLog
            {
                FileUri = file.FileUri.ToString(),
                Id = ObjectId.NewStringId(),
                MachineId = this.userAccessor.User.Id,
                MachineName = this.userAccessor.User.Name,
                CreateTime = System.DateTime.Now,
                LogDate = logDate
            };

            this.Db.DebugLog.Add(log);
            await this.Db.SaveChangesAsync();
        }
    }
}
