// Stand-in for WebApiClientCore: parameter attributes (path/query, JSON body).
using System.Collections;
using System.Globalization;
using WebApiClientCore.HttpContents;

namespace WebApiClientCore.Attributes
{
    /// <summary>
    /// 把参数值写入请求的参数特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public abstract class ApiParameterAttribute : Attribute
    {
        /// <summary>
        /// 把参数值写入请求
        /// </summary>
        /// <param name="context">参数上下文</param>
        public abstract Task OnRequestAsync(ApiParameterContext context);

        /// <summary>
        /// 参数值转为键值对：简单值为一项，集合为同名多项，对象为各公共属性
        /// </summary>
        protected static IEnumerable<KeyValuePair<string, string?>> GetKeyValues(string name, object? value)
        {
            if (value == null || IsSimple(value.GetType()))
            {
                return new[] { KeyValuePair.Create(name, Format(value)) };
            }
            if (value is IEnumerable items)
            {
                return items.Cast<object?>().Select(item => KeyValuePair.Create(name, Format(item)));
            }
            return value.GetType().GetProperties()
                .Where(item => item.CanRead && item.GetIndexParameters().Length == 0)
                .Select(item => KeyValuePair.Create(item.Name, Format(item.GetValue(value))));
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(Uri);
        }

        private static string? Format(object? value)
        {
            return value switch
            {
                null => null,
                bool b => b ? "true" : "false",
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture)
            };
        }
    }

    /// <summary>
    /// 参数值替换请求地址里的{参数名}模板，没有模板时追加为查询参数（null值不追加）；
    /// 没有参数特性的参数默认如此
    /// </summary>
    public class PathQueryAttribute : ApiParameterAttribute
    {
        internal static readonly PathQueryAttribute Default = new();

        /// <summary>
        /// 把参数值写入请求地址
        /// </summary>
        public override Task OnRequestAsync(ApiParameterContext context)
        {
            var request = context.HttpContext.RequestMessage;
            foreach (var item in GetKeyValues(context.ParameterName, context.ParameterValue))
            {
                if (request.ReplaceTemplate(item.Key, item.Value) == false && item.Value != null)
                {
                    request.AddUrlQuery(item.Key, item.Value);
                }
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// 参数值序列化为json请求内容
    /// </summary>
    public class JsonContentAttribute : ApiParameterAttribute
    {
        /// <summary>
        /// 把参数值写入请求内容
        /// </summary>
        public override Task OnRequestAsync(ApiParameterContext context)
        {
            var options = context.HttpContext.HttpApiOptions.JsonSerializeOptions;
            context.HttpContext.RequestMessage.Content = new JsonContent(context.ParameterValue, options);
            return Task.CompletedTask;
        }
    }
}
