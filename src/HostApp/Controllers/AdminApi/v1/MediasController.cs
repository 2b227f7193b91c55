/*
 * Exposes admin endpoints for media content, ad positions and the device types tied to each
 * position, handing every request to one of three injected services. Uploads follow one pattern: a
 * new id is generated first, the files are streamed to a folder named by that id under the media
 * directory, and only after every file is written is the content service called with the id and
 * the saved paths. The position and device-type endpoints are thin pass-throughs with no state
 * beyond the injected services. Paging endpoints share one shape: a predicate from the inherited
 * query helper plus the order, page index and page size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Application;
using Application.Medias;
using Application.WwwFiles;
using Core;
using Core.Web;
using Domain.Models;
using Domain.Views;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 媒体内容控制器
    /// </summary>
    public class MediasController : AdminApiController
    {
        /// <summary>
        /// Handles media content records: paging, deletion, publishing, and storing image or video
        /// entries after their files are saved.
        /// </summary>
        private readonly MediaContentService contentService;
        private readonly MediaPositionService positionService;
        private readonly MediaPositionEqTypeService positionEqTypeService;
        /// <summary>
        /// Injected but not read by any action here; uploads write with FileStream directly
        /// instead.
        /// </summary>
        private readonly WwwRootFileService fileService;
        /// <summary>
        /// Options are read once in the constructor, so a later change to MediasOptions does not
        /// reach an existing controller instance.
        /// </summary>
        private readonly MediasOptions options;

        /// <summary>
        /// 媒体内容控制器
        /// </summary>
        /// <param name="contentService"></param>
        /// <param name="options"></param>
        /// <param name="positionService"></param>
        /// <param name="positionEqTypeService"></param>
        /// <param name="fileService"></param>
        public MediasController(MediaContentService contentService, IOptions<MediasOptions> options, MediaPositionService positionService, MediaPositionEqTypeService positionEqTypeService, WwwRootFileService fileService)
        {
            this.contentService = contentService;
            this.positionService = positionService;
            this.positionEqTypeService = positionEqTypeService;
            this.fileService = fileService;
            this.options = options.Value;
        }

        /// <summary>
        /// 获取媒体分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<MediaContentView>>> GetPageAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            // The predicate comes from the inherited AdminApiController helper; this action only
            // passes it through with the paging arguments.
            Expression<Func<MediaContentView, bool>> predicate = GetQueryPredicate<MediaContentView>();
            var page = await contentService.GetPageViewAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 删除媒体内容
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("content/{id}")]
        public async Task<ApiResult<bool>> DeleteContentAsync(string id)
        {
            var result = await contentService.DeleteAsync(id);
            return result;
        }

        /// <summary>
        /// 添加图片媒体
        /// </summary>
        /// <param name="files"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [RequestSizeLimit(500 * 1024 * 1024)]
        [HttpPost("content/image")]
        public async Task<ApiResult<bool>> AddImagesAsync(List<IFormFile> files, [FromForm] MediaContentImagesInput input)
        {
            // The id is created before any file is written because it names the storage folder and
            // is also the id handed to AddImageAsync, which ties the record to its folder.
            var Id = ObjectId.NewStringId();
            // Layout is MediaDirectory/{id}/{ResourceDir}; every image of this upload lands in
            // that one folder.
            var path = Path.Combine(WwwFileService.MediaDirectory, Id, options.ResourceDir);
            var listFiles = new List<string>();
            // If no files are posted the loop does nothing, no folder is created, and
            // AddImageAsync still runs with an empty path list.
            for (var i = 0; i < files.Count; i++)
            {
                var formFile = files[i];
                var extension = Path.GetExtension(formFile.FileName);
                // Files are renamed by their position in the upload and keep only the original
                // extension, so three uploads a.jpg, b.png, c.jpg become 0.jpg, 1.png, 2.jpg and
                // names cannot clash.
                var resourceFileName = $"{i}{extension}";
                var file = Path.Combine(path, resourceFileName);
                // CreateDirectory does nothing when the folder already exists, so calling it on
                // each pass is harmless; it must come before the FileStream opens.
                Directory.CreateDirectory(path);
                using var stream = formFile.OpenReadStream();
                // FileMode.Create overwrites an existing file of the same name; the inner using
                // closes the file before its path is recorded.
                using (var fileStream = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    await stream.CopyToAsync(fileStream);
                }
                // Paths are recorded in upload order, so index i in the list matches the file
                // named i.
                listFiles.Add(file);
            }
            // The service is called only after every file is on disk; if a copy throws partway,
            // files already written stay in the folder and no record is added.
            await contentService.AddImageAsync(Id, input, listFiles);
            return true;
        }


        /// <summary>
        /// 添加视频媒体
        /// </summary>
        /// <param name="file"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [RequestSizeLimit(500 * 1024 * 1024)]
        [HttpPost("content/video")]
        public async Task<ApiResult<bool>> AddVideoAsync(IFormFile file, [FromForm] MediaContentVideoInput input)
        {
            // As with images, the new id names the folder and is passed on to AddVideoAsync.
            var Id = ObjectId.NewStringId();
            var path = Path.Combine(WwwFileService.MediaDirectory, Id, options.ResourceDir);
            var extension = Path.GetExtension(file.FileName);
            // The stored file name is this constant followed by the uploaded extension, so only
            // one video file is kept per content id.
            var resourceFileName = WwwFileService.MediaDirectory + extension;
            var filePath = Path.Combine(path, resourceFileName);
            Directory.CreateDirectory(path);
            using var stream = file.OpenReadStream();
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                await stream.CopyToAsync(fileStream);
            }
            // The record is added only after the copy finishes; the full file path is passed to
            // the service.
            await contentService.AddVideoAsync(Id, input, filePath);
            return true;
        }

        /// <summary>
        /// 发布媒体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<ApiResult<bool>> PushlishAsync(string id)
        {
            // The service's return value is not used; the action reports true whenever
            // PublishAsync finishes without throwing.
            await contentService.PublishAsync(id);
            return true;
        }

        /// <summary>
        /// 获取广告位列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet("position")]
        public async Task<ApiResult<Page<MediaPosition>>> GetPositionsAsync(
            [Required] int pageIndex,
            [Required][Range(1, int.MaxValue)] int pageSize,
            string orderBy = "CreateTime desc")
        {
            // Unlike the other paging actions, pageIndex is required and pageSize must be at least
            // 1, both checked by model validation before the service is called.
            Expression<Func<MediaPosition, bool>> predicate = GetQueryPredicate<MediaPosition>();
            var page = await positionService.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return page;
        }

        /// <summary>
        /// 添加广告位
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("position")]
        public async Task<ApiResult<MediaPosition>> AddPositionAsync(MediaPositionInput input)
        {
            var model = await positionService.AddAsync(input);
            return model;
        }

        /// <summary>
        /// 更新广告位
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPut("position/{id}")]
        public async Task<ApiResult<bool>> UpdatePositionAsync(string id, MediaPositionInput input)
        {
            var result = await positionService.UpdateAsync(id, input);
            return result;
        }

        /// <summary>
        /// 移除广告位
        /// </summary>
        /// <param name="id">广告位Id</param>
        /// <returns></returns>
        [HttpDelete("position/{id}")]
        public async Task<ApiResult<bool>> DeletePositionAsync(string id)
        {
            var result = await positionService.DeleteAsync(id);
            return result;
        }

        /// <summary>
        /// 获取指定广告位设备类型
        /// </summary>
        /// <param name="positionId"></param>
        /// <returns></returns>
        [HttpGet("positioneqtype/{positionId}")]
        public async Task<ApiResult<MediaPositionEqType[]>> GetEqtypesAsync(string positionId)
        {
            // Returns every device-type row whose PositionId matches the route value, which may be
            // an empty array.
            var result = await positionEqTypeService.FindManyAsync(item => item.PositionId == positionId);
            return result;
        }

        /// <summary>
        /// 为指定广告位添加设备类型
        /// </summary>
        /// <param name="positionId">广告位Id</param>
        /// <param name="name">设备类型名称</param>
        /// <returns></returns>
        [HttpPost("positioneqtype/{positionId}")]
        public async Task<ApiResult<int>> AddEqtypeAsync(string positionId, [Required] string name)
        {
            // The service takes the name first and the position id second, the reverse of this
            // action's parameter order.
            var result = await positionEqTypeService.AddAsync(name, positionId);
            return result;
        }

        /// <summary>
        /// 移除设备类型
        /// </summary>
        /// <param name="id">设备类型Id</param>
        /// <returns></returns>
        [HttpDelete("positioneqtype/{id}")]
        public async Task<ApiResult<int>> DeleteEqtypeAsync(string id)
        {
            var result = await positionEqTypeService.DeleteAsync(id);
            return result;
        }

        /// <summary>
        /// 设备类型去重
        /// </summary>
        /// <returns></returns>
        [HttpGet("positioneqtypes")]
        public async Task<ApiResult<string[]>> GetEqtypeAsync()
        {
            // Returns device-type names across all positions, combined by the service.
            var result = await positionEqTypeService.GetAllEqTypes();
            return result;
        }
    }
}
