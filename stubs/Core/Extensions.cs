// Stand-in for the author's utility library "Core": extension methods on common types.
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// 字符串拓展
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 是否为null或空
        /// </summary>
        public static bool IsNullOrEmpty([NotNullWhen(false)] this string? value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// 为null或空时返回替代值
        /// </summary>
        public static string NullThen(this string? value, string fallback) => string.IsNullOrEmpty(value) ? fallback : value;

        /// <summary>
        /// 忽略大小写比较
        /// </summary>
        public static bool EqualsIgnoreCase(this string? value, string? other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 格式化
        /// </summary>
        public static string Format(this string format, params object?[] args) => string.Format(format, args);

        /// <summary>
        /// 返回所有正则匹配的值
        /// </summary>
        public static string[] Matches(this string value, string pattern) => Regex.Matches(value, pattern).Select(item => item.Value).ToArray();
    }

    /// <summary>
    /// 类型与枚举拓展
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// 获取枚举字段上的特性
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            return value.GetType().GetField(value.ToString())!.GetCustomAttribute<TAttribute>()!;
        }

        /// <summary>
        /// 获取枚举的显示名称
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.Name ?? value.ToString();
        }

        /// <summary>
        /// 是否派生于或实现<typeparamref name="T"/>
        /// </summary>
        public static bool IsInheritFrom<T>(this Type type) => typeof(T).IsAssignableFrom(type);
    }

    /// <summary>
    /// 内存拓展
    /// </summary>
    public static class MemoryOwnerExtensions
    {
        /// <summary>
        /// 切片，释放时释放源
        /// </summary>
        public static IMemoryOwner<T> Slice<T>(this IMemoryOwner<T> owner, int start, int length) => new SliceOwner<T>(owner, owner.Memory.Slice(start, length));

        sealed class SliceOwner<T> : IMemoryOwner<T>
        {
            private readonly IMemoryOwner<T> owner;

            public SliceOwner(IMemoryOwner<T> owner, Memory<T> memory)
            {
                this.owner = owner;
                this.Memory = memory;
            }

            public Memory<T> Memory { get; }

            public void Dispose() => this.owner.Dispose();
        }
    }
}

namespace System.Linq
{
    /// <summary>
    /// 查询拓展
    /// </summary>
    public static class QueryableOrderExtensions
    {
        /// <summary>
        /// 按排序字符串排序，例如"CreateTime desc"
        /// </summary>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string ordering) => DynamicQueryableExtensions.OrderBy(source, ordering);
    }

    /// <summary>
    /// 集合拓展
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// 对每个元素执行操作
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// 按键去重，保留每个键的第一个元素
        /// </summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) => source.DistinctBy(keySelector);
    }
}

namespace System.Net.Http
{
    /// <summary>
    /// http回复拓展
    /// </summary>
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// 将回复内容保存为文件
        /// </summary>
        public static async Task SaveAsAsync(this HttpResponseMessage response, string filePath, CancellationToken cancellationToken = default)
        {
            using var fileStream = IO.File.Create(filePath);
            await response.Content.CopyToAsync(fileStream, cancellationToken);
        }
    }
}

namespace System.Data.Common
{
    /// <summary>
    /// 数据库连接拓展
    /// </summary>
    public static class DbConnectionExtensions
    {
        /// <summary>
        /// 执行查询并返回第一行第一列
        /// </summary>
        public static async Task<object?> ExecuteScalarAsync(this DbConnection connection, string sql)
        {
            using var cmd = await CreateCommandAsync(connection, sql);
            return await cmd.ExecuteScalarAsync();
        }

        /// <summary>
        /// 执行查询并按列名（含ColumnAttribute）映射为对象
        /// </summary>
        public static async Task<T[]> SqlQueryAsync<T>(this DbConnection connection, string sql) where T : class, new()
        {
            using var cmd = await CreateCommandAsync(connection, sql);
            using var reader = await cmd.ExecuteReaderAsync();
            var properties = typeof(T).GetProperties().Where(item => item.CanWrite)
                .ToDictionary(item => item.GetCustomAttribute<ComponentModel.DataAnnotations.Schema.ColumnAttribute>()?.Name ?? item.Name, StringComparer.OrdinalIgnoreCase);
            var list = new List<T>();
            while (await reader.ReadAsync())
            {
                var item = new T();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    if (!reader.IsDBNull(i) && properties.TryGetValue(reader.GetName(i), out var property))
                    {
                        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                        var value = reader.GetValue(i);
                        property.SetValue(item, type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
                    }
                }
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 创建命令，连接未打开时先打开
        /// </summary>
        private static async Task<DbCommand> CreateCommandAsync(DbConnection connection, string sql)
        {
            if (connection.State == ConnectionState.Closed)
            {
                await connection.OpenAsync();
            }
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }
    }
}
