/*
 * Lets an indoor unit fetch or upload its backup package, keyed by room structure id. A fetch is a
 * single lookup through the backup service. An upload takes the first file of a multipart form of
 * up to 128 * 1024 * 1024 = 134,217,728 bytes, opens it as a stream, and passes stream, id and
 * file name to the same service.
 */
using Application.BackupPackages;
using Domain.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace MachineApi.Controllers.IndoorApi.v1
{
    public class BackupPackageController : IndoorApiController
    {
        private readonly BackupPackageService service;

        public BackupPackageController(BackupPackageService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取备份
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <returns></returns>

        [HttpGet("/api/indoor/backup")]
        public async Task<ApiResult<BackupPackage>> GetAsync([Required] string roomStructId)
        {
            // The lookup matches on RoomStructId alone, and the service's result is returned
            // as-is.
            var result = await this.service.FindAsync(item => item.RoomStructId == roomStructId);
            return result;
        }

        /// <summary>
        /// 上傳
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <param name="_file_"></param>
        /// <returns></returns>
        [HttpPost("/api/indoor/backup")]
        [Consumes("multipart/form-data")]
        [RequestSizeLimit(128 * 1024 * 1024)]
        [FormToJsonIgnore]
        public async Task<ApiResult<bool>> AddAsync([Required] string roomStructId, IFormFile _file_)
        {
            // Files are read from Request.Form rather than the _file_ parameter; a form with no
            // file fails with an ArgumentException.
            if (this.Request.Form.Files.Count == 0)
            {
                throw new ArgumentException(Resx.file_is_required);
            }

            var file = this.Request.Form.Files[0];
            // The using declaration keeps the stream open until the method returns, which is after
            // the awaited service call has finished reading it.
            using var fileStream = file.OpenReadStream();
            var result = await this.service.AddAsync(roomStructId, fileStream, file.FileName);
            return result;
        }
    }
}
