using Core;
using Domain;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Application
{
    /// <summary>
    /// 基于数据库上下文的实体服务
    /// </summary>
    /// <typeparam name="TEntity">实体类型</typeparam>
    public abstract class SqlDbContextService<TEntity> : ScopedApplicationService where TEntity : class
    {
        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected SqlDbContext Db { get; }

        /// <summary>
        /// 基于数据库上下文的实体服务
        /// </summary>
        /// <param name="db"></param>
        protected SqlDbContextService(SqlDbContext db)
        {
            this.Db = db;
        }

        /// <summary>
        /// 按主键查找
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<TEntity?> FindAsync(string id)
        {
            return await this.Db.Set<TEntity>().FindAsync(id);
        }

        /// <summary>
        /// 查找第一个满足条件的实体
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> where)
        {
            return this.Db.Set<TEntity>().Where(where).FirstOrDefaultAsync();
        }

        /// <summary>
        /// 查找满足条件的实体
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public Task<TEntity[]> FindManyAsync(Expression<Func<TEntity, bool>> where)
        {
            return this.Db.Set<TEntity>().Where(where).ToArrayAsync();
        }

        /// <summary>
        /// 查找满足条件的实体并排序
        /// </summary>
        /// <param name="where"></param>
        /// <param name="orderBy">排序，例如"CreateTime desc"</param>
        /// <returns></returns>
        public Task<TEntity[]> FindManyAsync(Expression<Func<TEntity, bool>> where, string orderBy)
        {
            return this.Db.Set<TEntity>().Where(where).OrderBy(orderBy).ToArrayAsync();
        }

        /// <summary>
        /// 查找满足条件的实体并选择结果
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="where"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public Task<TResult[]> FindManyAsync<TResult>(Expression<Func<TEntity, bool>> where, Expression<Func<TEntity, TResult>> selector)
        {
            return this.Db.Set<TEntity>().Where(where).Select(selector).ToArrayAsync();
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="orderBy">排序</param>
        /// <param name="pageIndex">页码，从0开始</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="where">过滤</param>
        /// <returns></returns>
        public Task<Page<TEntity>> GetPageAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<TEntity, bool>>? where)
        {
            var query = where == null ? this.Db.Set<TEntity>() : this.Db.Set<TEntity>().Where(where);
            return query.ToPageAsync(orderBy, pageIndex, pageSize);
        }
    }
}
