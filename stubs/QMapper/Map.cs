// Stand-in for the QMapper object mapper (not served by any registry): copies same-named properties, whatever their letter case.
using System.Linq.Expressions;
using System.Reflection;

namespace QMapper
{
    /// <summary>
    /// 对象映射
    /// </summary>
    public static class Map
    {
        /// <summary>
        /// 创建映射，指定<paramref name="keys"/>时只映射这些属性
        /// </summary>
        public static Mapper<TSource> AsMap<TSource>(this TSource source, params string[] keys) => new(source, keys);
    }

    /// <summary>
    /// 映射器
    /// </summary>
    public class Mapper<TSource>
    {
        private readonly TSource source;
        private readonly HashSet<string> ignores = new(StringComparer.OrdinalIgnoreCase);
        private readonly string[] keys;

        public Mapper(TSource source, string[] keys)
        {
            this.source = source;
            this.keys = keys;
        }

        /// <summary>
        /// 忽略属性
        /// </summary>
        public Mapper<TSource> Ignore<TMember>(Expression<Func<TSource, TMember>> member)
        {
            this.ignores.Add(((MemberExpression)member.Body).Member.Name);
            return this;
        }

        /// <summary>
        /// 映射为新对象
        /// </summary>
        public TDestination To<TDestination>() where TDestination : new() => this.To(new TDestination());

        /// <summary>
        /// 映射到已有对象
        /// </summary>
        public TDestination To<TDestination>(TDestination destination)
        {
            if (this.source == null)
            {
                return destination;
            }
            var targets = destination!.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(item => item.CanWrite && item.GetIndexParameters().Length == 0)
                .GroupBy(item => item.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(item => item.Key, item => item.First(), StringComparer.OrdinalIgnoreCase);

            foreach (var property in this.source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || this.ignores.Contains(property.Name))
                    continue;
                if (this.keys.Length > 0 && !this.keys.Contains(property.Name, StringComparer.OrdinalIgnoreCase))
                    continue;
                if (!targets.TryGetValue(property.Name, out var target))
                    continue;

                var value = property.GetValue(this.source);
                var targetType = Nullable.GetUnderlyingType(target.PropertyType) ?? target.PropertyType;
                if (value == null)
                {
                    if (!target.PropertyType.IsValueType || Nullable.GetUnderlyingType(target.PropertyType) != null)
                        target.SetValue(destination, null);
                }
                else if (targetType.IsInstanceOfType(value))
                {
                    target.SetValue(destination, value);
                }
                else if (targetType.IsEnum && value.GetType().IsPrimitive)
                {
                    target.SetValue(destination, Enum.ToObject(targetType, value));
                }
            }
            return destination;
        }
    }
}
