/*
 * Manages file-level copies of a SQLite database under relative paths. Backup copies the live file
 * into the backup folder under a sanitized name. AutoBackup first deletes dated auto backups older
 * than a retention period, then writes today's one. RestoreAsync opens a chosen backup as SQLite
 * to check it before copying it over the live file and starting a new instance of the process.
 * DbFileInfo describes listed files and owns the auto-backup naming rule.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Application.DbBackups
{
    public class DbBackupService : ScopedApplicationService
    {
        private readonly ILogger<DbBackupService> logger;
        /// <summary>
        /// Relative paths are resolved against the process's current working directory, not the
        /// application folder.
        /// </summary>
        private readonly string dbFile = "db/5k.db";
        private readonly string dbBackupDir = "db/backups";
        public DbBackupService(ILogger<DbBackupService> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// An iterator: the directory check and listing run only when the result is enumerated, and
        /// each call lists again.
        /// </summary>
        public IEnumerable<DbFileInfo> GetBackupFiles()
        {
            if (Directory.Exists(this.dbBackupDir) == false)
            {
                yield break;
            }

            var files = Directory.GetFiles(this.dbBackupDir, "*.db");
            foreach (var file in files)
            {
                var info = new FileInfo(file);
                yield return new DbFileInfo
                {
                    Name = Path.GetFileName(file),
                    FilePath = Path.GetFullPath(file),
                    CreateTime = info.CreationTime,
                    LastModifyTime = info.LastWriteTime
                };
            }
        }

        public bool AutoBackup(int retainDay = 7)
        {
            foreach (var file in this.GetBackupFiles())
            {
                if (file.IsAutoBackupFile())
                {
                    // With retainDay 7, an auto backup created 8 days ago gives TotalDays > 7 and
                    // is deleted, while one created 6 days ago is kept; manually named backups are
                    // never removed here.
                    if (DateTime.Now.Subtract(file.CreateTime).TotalDays > retainDay)
                    {
                        file.Delete();
                    }
                }
            }

            var fileName = DbFileInfo.GetAutoBackupFileName();
            // The name contains only the date, so running twice on one day overwrites that day's
            // file.
            return Backup(fileName);
        }

        public bool Backup(string name)
        {
            if (File.Exists(this.dbFile) == false)
            {
                return false;
            }

            Directory.CreateDirectory(this.dbBackupDir);
            // Directories are stripped and the extension forced to .db, so "x/y.txt" becomes
            // "db/backups/y.db"; an existing file of that name is overwritten.
            var backupFile = Path.Combine(this.dbBackupDir, Path.ChangeExtension(Path.GetFileName(name), ".db"));

            File.Copy(dbFile, backupFile, true);
            this.logger.LogInformation("backup " + backupFile + " ok.");

            return true;
        }

        public async Task<bool> RestoreAsync(string backupFile)
        {
            // Only the file name is kept, so restores read only from the backup folder.
            backupFile = Path.Combine(this.dbBackupDir, Path.GetFileName(backupFile));

            if (File.Exists(backupFile) == false)
            {
                return false;
            }

            try
            {
                // Opening the file and querying sqlite_master checks it is readable SQLite before
                // the live database is overwritten; any failure propagates and leaves the live
                // file untouched.
                using var con = new SqliteConnection("Data Source=" + backupFile);
                await con.OpenAsync();

                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT Count(*) FROM sqlite_master";
                await cmd.ExecuteScalarAsync();
            }
            catch (Exception)
            {
                throw;
            }

            new FileInfo(dbFile).Directory?.Create();
            File.Copy(backupFile, dbFile, true);
            this.logger.LogInformation("restore " + backupFile + " ok.");

            var file = Process.GetCurrentProcess().MainModule.FileName;
            // Starts the same executable with the current arguments, minus the program path that
            // GetCommandLineArgs puts first, plus one literal extra argument.
            _ = Process.Start(file, Environment.GetCommandLineArgs().Skip(1).Append("reatart"));
            return true;
        }
    }

    /// <summary>
    /// 数据库文件信息
    /// </summary>
    public class DbFileInfo
    {
        private static readonly string autoBackupFilePref = "system_auto_backup";

        /// <summary>
        /// 数据库文件名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 数据库文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// 是否为自动备份的文件
        /// </summary>
        public bool IsAutoBackupFile()
        {
            // Auto backups are recognised by this prefix on the file name alone.
            return Path.GetFileNameWithoutExtension(this.FilePath).StartsWith(autoBackupFilePref);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            File.Delete(this.FilePath);
        }

        public static string GetAutoBackupFileName(DateTime day = default)
        {
            // A default DateTime argument means today, giving the prefix, "_", an eight-digit
            // yyyyMMdd date and ".db".
            if (day == default)
            {
                day = DateTime.Today;
            }
            return autoBackupFilePref + "_" + day.ToString("yyyyMMdd") + ".db";
        }
    }
}
