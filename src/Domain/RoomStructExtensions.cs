/*
 * Sorts items by the digit runs in a chosen string field: NameComparer pulls each run of digits
 * from both names, puts names with fewer runs first, and then compares the runs pair by pair as
 * integers, ignoring all text that is not a digit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Domain;

/// <summary>
/// 房间结构相关拓展
/// </summary>
public static class RoomStructExtensions
{
    /// <summary>
    /// 按数字片段切割进行排序，以 <paramref name="fieldSelector"/> 字段为名称进行比较
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="fieldSelector">字段选择器</param>
    /// <returns></returns>
    public static IOrderedEnumerable<T> OrderByNumberSegments<T>(this IEnumerable<T> source, Func<T, string> fieldSelector)
    {
        return source.OrderBy(fieldSelector, NameComparer.Instance);
    }


    /// <summary>
    /// 名称比较器
    /// </summary>
    class NameComparer : IComparer<string>
    {
        const string Pattern = @"\d+"; // 数字片段模式

        /// <summary>
        /// 单例
        /// </summary>
        public static NameComparer Instance { get; } = new NameComparer();

        /// <inheritdoc />
        public int Compare([AllowNull] string x, [AllowNull] string y)
        {
            if (x is null && y is null)
                return 0;

            if (x is null)
                return -1;

            if (y is null)
                return 1;

            var matches = x.Matches(Pattern);
            var matches2 = y.Matches(Pattern);

            // With "2-9" and "2-10", both have two runs, the first runs tie at 2, and 9 - 10 is
            // negative, so "2-9" sorts first; "A1" and "B1" compare equal.
            var result = matches.Length - matches2.Length;
            if (result != 0)
                return result;

            for (var i = 0; i < matches.Length; i++)
            {
                x = matches[i];
                y = matches2[i];

                // A run too long for int makes int.Parse throw OverflowException.
                result = int.Parse(x) - int.Parse(y);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
