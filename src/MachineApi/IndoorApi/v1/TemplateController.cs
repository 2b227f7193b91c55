/*
 * Exposes indoor endpoints that list all templates sorted by "CreateTime" and that accept a
 * template upload as multipart form data, up to 128 MB. The upload's stream and original file name
 * are handed to TemplateService.
 */
namespace MachineApi.Controllers.IndoorApi.v1
{
    using Application.Templates;
    using Domain.Models;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Threading.Tasks;

    /// <summary>
    /// 模板控制器
    /// </summary>
    public class TemplateController : IndoorApiController
    {
        private readonly TemplateService service;

        /// <summary>
        /// 模板控制器
        /// </summary>
        /// <param name="service"></param>
        public TemplateController(TemplateService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取所有模板
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/indoor/template/getall")]
        public async Task<ApiResult<Template[]>> GetAsync()
        {
            // The always-true predicate selects every template.
            return await this.service.FindManyAsync(item => true, "CreateTime");
        }

        /// <summary>
        /// 添加模板
        /// </summary>
        /// <param name="name">文件名</param>
        /// <param name="_file_">模板压缩文件</param>
        /// <returns></returns>
        [RequestSizeLimit(128 * 1024 * 1024)]
        [Consumes("multipart/form-data")]
        [HttpPost("/api/indoor/template/add")]
        [FormToJsonIgnore]
        public async Task<ApiResult<bool>> AddAsync([Required] string name, IFormFile _file_)
        {
            // Only the first file in the raw form is used and any others are ignored. A request
            // with no file throws ArgumentException with the localized message.
            if (this.Request.Form.Files.Count == 0)
            {
                throw new ArgumentException(Resx.file_is_required);
            }
            var file = this.Request.Form.Files[0];
            // Disposed when the method ends, after AddAsync is awaited, so the service must finish
            // reading the stream before it returns.
            using var fileStream = file.OpenReadStream();
            return await this.service.AddAsync(name, fileStream, file.FileName);
        }
    }
}
