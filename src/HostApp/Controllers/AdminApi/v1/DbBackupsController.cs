/*
 * Exposes database backup files to the admin API: listing with filter, sort and paging, creating a
 * backup by name, deleting a file and restoring from one, each by delegating to the injected
 * DbBackupService.
 */
using Application.DbBackups;
using Core;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;


namespace HostApp.Controllers.AdminApi.v1
{
    public class DbBackupsController : AdminApiController
    {
        private readonly DbBackupService backupService;
        public DbBackupsController(DbBackupService backupService)
        {
            this.backupService = backupService;
        }

        [HttpGet]
        public ApiResult<Page<DbFileInfo>> Get(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            var predicate = GetQueryPredicate<DbFileInfo>(true);
            // The predicate built from the request query runs over the whole file list in memory
            // before sorting, so TotalCount below counts all filtered files, not just the current
            // page.
            var data = backupService.GetBackupFiles().AsQueryable().Where(predicate).ToArray();
            var page = data
                .AsQueryable()
                .OrderBy(orderBy)
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .ToArray();

            return new Page<DbFileInfo>
            {
                DataArray = page,
                PageIndex = pageIndex,
                PageSize = pageSize,
                TotalCount = data.Length,
            };        
        
        }

        [HttpPost("{name}")]
        public ApiResult<bool> Add(string name)
        {
            var result = backupService.Backup(name);
            return result;
        }

        [HttpDelete("{filepath}")]
        public ApiResult<bool> Delete(string filepath)
        {
            // Only the file-name part of the route value is compared, so any directory part is
            // dropped; the first match is deleted, and true is returned whether or not a file
            // matched.
            backupService.GetBackupFiles().FirstOrDefault(item => item.Name == Path.GetFileName(filepath))?.Delete();
            return true;
        }

        [HttpPut("{filepath}")]
        public async Task<ApiResult<bool>> RestoreAsync(string filepath)
        {
            var result = await backupService.RestoreAsync(filepath);
            return result;
        }



    }
}
