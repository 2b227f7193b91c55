/*
 * Pages an IQueryable through Entity Framework Core: each method counts the rows, clamps the
 * requested page index into the range of existing pages, then orders, skips and takes one page and
 * loads it untracked into a Page<T> holding the index actually used and the total count. The
 * overload with an Id selector narrows the source by Id, selects only the page's Ids in a
 * subquery, and joins the source back on those Ids to fetch whole rows. Each call runs two
 * queries, a count and a fetch.
 */
using Core;
using Microsoft.EntityFrameworkCore;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Domain;

/// <summary>
/// 分页拓展
/// </summary>
public static class PagingExtensions
{
    /// <summary>
    /// 对数据进行分页
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <typeparam name="TId">Id类型</typeparam>
    /// <param name="source">数据源</param>
    /// <param name="orderBy">排序字符串</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="idSelector">Id选择器</param>
    /// <returns>返回<see cref="Page{T}"/></returns>
    /// <exception cref="ArgumentOutOfRangeException">pageSize</exception>
    public static async Task<Page<T>> ToPageAsync<T, TId>([NotNull] this IQueryable<T> source, [NotNull] string orderBy, int pageIndex, int pageSize, [NotNull] Expression<Func<T, TId>> idSelector)
        where T : class
        where TId : class
    {
        // A size of zero would make the modulo below throw DivideByZeroException.
        if (pageSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(pageSize), "值不能小于1");
        }

        // Compares the selected Id against default(TId), which is null since TId is a reference
        // type, so the count and the page use the same narrowed source.
        source = source.Where(Predicate.Create<T, TId>(idSelector, default(TId), Operator.NotEqual));


        var total = await source.CountAsync();
        // Index of the last page: total 25, size 10 gives 25 % 10 = 5 > 0 and floor(2.5) = 2;
        // total 20 gives remainder 0 and 2 - 1 = 1; total 0 gives -1, which the clamp below raises
        // to 0.
        var lastPageIndex = (total % pageSize) > 0 ? ((int)Math.Floor((double)total / pageSize)) : ((int)Math.Floor((double)total / pageSize) - 1);
        // 转换页起始值，自动纠正数据
        pageIndex = Math.Max(0, Math.Min(pageIndex, lastPageIndex));
        // Ordering again after the join is needed because a join does not keep the order of the Id
        // subquery.
        var front = source.OrderBy(orderBy).Skip(pageIndex * pageSize).Take(pageSize).Select(idSelector);

        // 联立查询出指定这一页的所有数据
        var query = source
            .Join(front, idSelector, item => item, (item, id) => item)
            .OrderBy(orderBy)
            .AsNoTracking();

        var data = await query.ToArrayAsync();

        return new Page<T>
        {
            PageIndex = pageIndex,
            PageSize = pageSize,
            TotalCount = total,
            DataArray = data,
        };
    }

    /// <summary>
    /// 对数据进行分页
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="source">数据源</param>
    /// <param name="orderBy">排序字符串</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <returns>返回<see cref="Page{T}"/></returns>
    /// <exception cref="ArgumentOutOfRangeException">pageSize</exception>
    public static async Task<Page<T>> ToPageAsync<T>([NotNull] this IQueryable<T> source, [NotNull] string orderBy, int pageIndex, int pageSize)
        where T : class
    {
        if (pageSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(pageSize), "值不能小于1");
        }

        var total = await source.CountAsync();
        var lastPageIndex = (total % pageSize) > 0 ? ((int)Math.Floor((double)total / pageSize)) : ((int)Math.Floor((double)total / pageSize) - 1);
        // 转换页起始值，自动纠正数据
        pageIndex = Math.Max(0, Math.Min(pageIndex, lastPageIndex));

        // AsNoTracking means the returned entities are not tracked by the context, so changing
        // them saves nothing.
        var query = source.OrderBy(orderBy).Skip(pageIndex * pageSize).Take(pageSize).AsNoTracking();
        var data = await query.ToArrayAsync();

        return new Page<T>
        {
            PageIndex = pageIndex,
            PageSize = pageSize,
            TotalCount = total,
            DataArray = data,
        };
    }
}
