// Stand-in for the author's utility library "Core.Web": flagged string properties are trimmed as request bodies are bound.
using System.Reflection;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.DependencyInjection;

namespace Core.Web
{
    /// <summary>
    /// 字符串去除首尾空白的拓展
    /// </summary>
    public static class StringTrimExtensions
    {
        /// <summary>
        /// 请求体绑定时，标记了<typeparamref name="TFlag"/>的string属性去除首尾空白
        /// </summary>
        public static IMvcBuilder AddStringTrim<TFlag>(this IMvcBuilder builder) where TFlag : Attribute
        {
            return builder.AddJsonOptions(options => options.JsonSerializerOptions.TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { TrimFlagged<TFlag> } });
        }

        private static void TrimFlagged<TFlag>(JsonTypeInfo typeInfo) where TFlag : Attribute
        {
            foreach (var property in typeInfo.Properties)
            {
                if (property.PropertyType == typeof(string) && property.Set is { } set && property.AttributeProvider is MemberInfo member && Attribute.IsDefined(member, typeof(TFlag), true))
                {
                    property.Set = (target, value) => set(target, (value as string)?.Trim());
                }
            }
        }
    }
}
