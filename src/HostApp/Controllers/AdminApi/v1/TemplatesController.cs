/*
 * Admin endpoints for listing templates a page at a time and deleting a template by id, both
 * handed to TemplateService. Listing applies the inherited query predicate with the order and
 * paging arguments; deletion reports true once the service call completes without throwing.
 */
using Application;
using Core;
using Core.Web;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ApiResult = Core.ApiResult;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 模板控制器
    /// </summary>
    public class TemplatesController : AdminApiController
    {
        /// <summary>
        /// The only dependency; both actions go through it.
        /// </summary>
        private readonly Application.Templates.TemplateService service;

        /// <summary>
        /// 模板控制器
        /// </summary>
        /// <param name="service"></param>
        public TemplatesController(Application.Templates.TemplateService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 获取模板列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<Template>>> GetAsync(
            int pageIndex,
            int pageSize,
            string orderBy = "CreateTime desc")
        {
            Expression<Func<Template, bool>> predicate = GetQueryPredicate<Template>();
            // The page from the service is returned as is.
            var result = await service.GetPageAsync(orderBy, pageIndex, pageSize, predicate);
            return result;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="id">模板id</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync([Required] string id)
        {
            // Any result of the delete is ignored; a missing template is not told apart from a
            // deleted one here.
            await service.DeleteAsync(id);
            return true;
        }
    }
}
