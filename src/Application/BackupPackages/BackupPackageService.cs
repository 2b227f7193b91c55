/*
 * Stores backup files for room structures and keeps a BackupPackage record per structure pointing
 * at the latest file. AddAsync saves the stream through the secure file service first. It then
 * either creates a record or repoints the existing one to the new file URI. DeleteAsync removes a
 * record by id.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Application.WwwFiles;
using Core;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;

namespace Application.BackupPackages
{
    /// <summary>
    /// 备份方案服务
    /// </summary>
    public class BackupPackageService : SqlDbContextService<BackupPackage>
    {
        private readonly WwwSecureFileService fileService;

        /// <summary>
        /// 备份方案服务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="fileService"></param>
        public BackupPackageService(SqlDbContext db, WwwSecureFileService fileService)
            : base(db)
        {
            this.fileService = fileService;
        }


        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="stream"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public async Task<bool> AddAsync(string roomStructId, Stream stream, string ext)
        {
            // The file is written before the database lookup, so it exists on disk even if the
            // later save fails. Replacing a backup only repoints the record and does not remove
            // the earlier file here.
            var file = await this.fileService.SaveAsFileAsync(WwwFileService.BackupPackageDirectory, stream, ext);
            // Only the first record for this room structure is considered, so another backup for
            // the same structure updates that record's time and URI instead of adding a row.
            var model = await this.Db.BackupPackage.Where(item => item.RoomStructId == roomStructId).FirstOrDefaultAsync();
            if (model == null)
            {
                model = new BackupPackage
                {
                    CreateTime = DateTime.Now,
                    Id = Guid16.NewGuid16().ToString(),
                    RoomStructId = roomStructId,
                    FileUri = file.FileUri.ToString()
                };

                this.Db.BackupPackage.Add(model);
            }
            else
            {
                model.CreateTime = DateTime.Now;
                model.FileUri = file.FileUri.ToString();
            }
            // True when the save wrote at least one row.
            return await this.Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<BackupPackage?> DeleteAsync(string id)
        {
            // The removed entity is returned after the save, and the nullable return type allows
            // null when no record matches the id.
            var model = await this.Db.BackupPackage.RemoveAsync(id);
            await this.Db.SaveChangesAsync();
            return model;
        }
    }
}
