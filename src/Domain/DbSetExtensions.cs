using Microsoft.EntityFrameworkCore;
using QMapper;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Domain;

public static class DbSetExtensions
{


    /// <summary>
    ///  异步用指定的 <paramref name="value"/> 更新数据库实体模型
    /// </summary>
    /// <typeparam name="T">数据库实体类型</typeparam>
    /// <typeparam name="TValue">值对象类型</typeparam>
    /// <param name="value">值</param>
    /// <param name="set">数据库集合</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <returns></returns>
    public static Task<T?> UpdateFromAsync<T, TValue>(this DbSet<T> set, TValue value)
        where T : class
        where TValue : class, IStringIdable
    {
        if (value == null)
            throw new ArgumentNullException(nameof(value));

        if (value.Id.IsNullOrEmpty())
            throw new ArgumentException($"{nameof(value)}的Id值不为能null");

        return set.UpdateFromAsync<T, TValue>(value, value.Id!);
    }


    /// <summary>
    ///  异步用指定的 <paramref name="value"/> 更新数据库实体模型
    /// </summary>
    /// <typeparam name="T">数据库实体类型</typeparam>
    /// <typeparam name="TValue">值对象类型</typeparam>
    /// <param name="value">值</param>
    /// <param name="id">实体id</param>
    /// <param name="set">数据库集合</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <returns></returns>
    public static async Task<T?> UpdateFromAsync<T, TValue>(this DbSet<T> set, TValue value, string id)
        where T : class
        where TValue : class
    {
        if (value == null)
            throw new ArgumentNullException(nameof(value));
        if (string.IsNullOrEmpty(id))
            throw new ArgumentNullException(nameof(id));

        var entry = await set.FindAsync(id);
        if (entry != null)
        {
            value.AsMap().To(entry);
        }

        return entry;
    }

    /// <summary>
    /// 异步移除指定实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="set"></param>
    /// <param name="id">编号</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">Id为null</exception>
    public static async Task<T?> RemoveAsync<T>(this DbSet<T> set, [NotNull] string id)
        where T : class
    {
        var entity = await set.FindAsync(id);
        if (entity != null)
        {
            set.Remove(entity);
        }
        return entity;
    }

    /// <summary>
    /// 异步移除指定实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="set"></param>
    /// <param name="where">条件</param>
    /// <returns></returns>
    public static async Task<T?> RemoveAsync<T>(this DbSet<T> set, [NotNull] Expression<Func<T, bool>> where)
        where T : class
    {
        var entity = await set.Where(where).FirstOrDefaultAsync();
        if (entity != null)
        {
            set.Remove(entity);
        }
        return entity;
    }


    /// <summary>
    /// 移除指定的实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="set"></param>
    /// <param name="id">所有</param>
    public static Task<T[]> RemoveRangeAsync<T>(this DbSet<T> set, IEnumerable<string> id)
        where T : class, IStringIdable
    {
        var exp = Predicate.True<T>().AndIn(item => item.Id, id);
        return set.RemoveRangeAsync(exp);
    }


    /// <summary>
    /// 移除指定的实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="set"></param>
    /// <param name="where"></param>
    public static async Task<T[]> RemoveRangeAsync<T>(this DbSet<T> set, [NotNull] Expression<Func<T, bool>> where)
        where T : class
    {
        var item = await set.Where(where).ToArrayAsync();
        set.RemoveRange(item);
        return item;
    }
}
