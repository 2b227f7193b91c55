/*
 * Lists backup packages one page at a time and deletes one package by id through
 * BackupPackageService. The list passes an optional base-controller predicate and a sort string
 * that defaults to "CreateTime desc".
 */
using Application.BackupPackages;
using Core;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace HostApp.Controllers.AdminApi.v1
{
    /// <summary>
    /// 备份包管理
    /// </summary>
    public class BackupPackagesController : AdminApiController
    {
        private readonly BackupPackageService service;

        /// <summary>
        /// 实例化备份包管理
        /// </summary>
        public BackupPackagesController(BackupPackageService service)
        {
            this.service = service;
        }

        /// <summary>
        /// 分页查询备份包列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<ApiResult<Page<BackupPackage>>> GetAsync(int pageIndex, int pageSize, string orderBy = "CreateTime desc")
        {
            Expression<Func<BackupPackage, bool>>? exp = base.GetQueryPredicate<BackupPackage>(true);

            // The predicate and the page are typed on the BackupPackage model itself, not on a
            // view type as in the machine and card lists.
            var result = await service.GetPageAsync(orderBy, pageIndex, pageSize, exp);
            return result;
        }

        /// <summary>
        /// 删除备份包
        /// </summary>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<ApiResult<bool>> DeleteAsync([Required] string id)
        {
            // The action returns true whenever the awaited DeleteAsync completes without throwing,
            // whatever the service did with the id.
            await service.DeleteAsync(id);
            return true;
        }
    }
}
