/*
 * Admin endpoints for upgrade packages: file upload, record creation, paging, deletion, push to a
 * machine type and a test upgrade on one target. Uploading is a separate first step: it saves the
 * file, computes its MD5 and tries to read name and version from the file name, returning a
 * prefilled input for the client to send to AddAsync. The remaining actions get
 * UpgradePackageService per call and pass its results through.
 */
using Application;
using Application.UpgradePackages;
using Application.WwwFiles;
using Core;
using Core.Web;
using Domain.Enums;
using Domain.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Security;
using System.Threading.Tasks;
using ApiResult = Core.ApiResult;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 升级包管理
    /// </summary>
    public class UpgradePackagesController : AdminApiController
    {
        /// <summary>
        /// 上传升级包
        /// </summary>
        /// <param name="file">升级包文件</param>
        /// <param name="fileService"></param>
        /// <returns>文件下载地址</returns>
        [HttpPost("files")]
        [RequestSizeLimit(512 * 1024 * 1024)]
        public async Task<ApiResult<UpgradePackageInput>> UploadFileAsync([Required] IFormFile file, [FromServices] WwwRootFileService fileService)
        {
            // The upload stream is kept open until the method ends, which covers the save that
            // reads from it.
            using var stream = file.OpenReadStream();
            var fileInfo = await fileService.SaveAsFileAsync(WwwFileService.UpgradePackageDirectory, stream, file.FileName);
            // The saved file is reopened from disk so the MD5 is computed over the bytes actually
            // stored.
            using var readStream = new FileStream(fileInfo.FilePath, FileMode.Open, FileAccess.Read);
            var input = new UpgradePackageInput
            {
                FileMd5 = MD5.ComputeHashString(readStream),
                FileUrl = fileInfo.FileUri.ToString()
            };
            // name_code_version_localversion.apk
            var attributes = Path.GetFileNameWithoutExtension(file.FileName).Split('_');
            // Files named with fewer than three underscore parts leave package name and versions
            // unset, and only file hash and URL are filled in.
            if (attributes.Length >= 3)
            {
                // For "app_12_1.2.0_3.apk": PackageName is "app", VersionName is "1.2.0" and
                // VersionCode is 12; any fourth part is ignored.
                input.PackageName = attributes[0];
                input.VersionName = attributes[2];
                // A code that does not parse as int leaves verCode at 0, so VersionCode becomes 0
                // rather than failing the upload.
                int.TryParse(attributes[1], out var verCode);
                input.VersionCode = verCode;
            }
            return input;
        }

        /// <summary>
        /// 添加升级包
        /// </summary>
        /// <param name="input"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApiResult<UpgradePackage>> AddAsync(UpgradePackageInput input, [FromServices] UpgradePackageService service)
        {
            var entity = await service.AddAsync(input);
            return entity;
        }

        /// <summary>
        /// 获取升级包列表
        /// </summary>
        /// <param name="service"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Core.Page<UpgradePackage>>> GetPageAsync([FromServices] UpgradePackageService service, int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            System.Linq.Expressions.Expression<Func<UpgradePackage, bool>> predicate = GetQueryPredicate<UpgradePackage>();
            var page = await service.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 删除升级包
        /// </summary>
        /// <param name="id">升级包id</param>
        /// <param name="service">升级包服务</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync(string id, [FromServices] UpgradePackageService service)
        {
            var result = await service.DeleteAsync(id);
            // The service returns the deleted entity or null; null is reported as false.
            return result != null;
        }

        /// <summary>
        /// 推送升级包给设备
        /// </summary>
        /// <param name="machineType"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        [HttpPost("{machineType}")]
        public async Task<ApiResult<int>> MachinePushAsync(MachineType machineType, [FromServices] UpgradePackageService service)
        {
            // Returns the count produced by the service for pushing to all machines of the given
            // type.
            var result = await service.MachinePushAsync(machineType);
            return result;
        }

        /// <summary>
        /// 指定设备测试升级
        /// </summary>
        /// <param name="id"></param>
        /// <param name="targetId"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        [HttpPost("{id}/targets/{targetId}")]
        public async Task<ApiResult<bool>> UpgradeTestAsync(string id, string targetId, [FromServices] UpgradePackageService service)
        {
            // Passes the package id and target device id to the service and returns its boolean.
            var result = await service.UpgradeTestAsync(id, targetId);
            return result;
        }
    }
}
