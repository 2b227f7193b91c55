// Stand-in for the author's utility library "Core.Web": the admin API controller base.
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Core.Web
{
    /// <summary>
    /// Api控制器，异常以<see cref="ApiResult"/>回复
    /// </summary>
    [ApiController]
    [ApiResultExceptionFilter]
    [ApiResultModelStateFilter]
    public abstract class ApiController
    {
        /// <summary>
        /// 控制器上下文
        /// </summary>
        [ControllerContext]
        public ControllerContext ControllerContext { get; set; } = default!;

        /// <summary>
        /// http上下文
        /// </summary>
        public HttpContext HttpContext => this.ControllerContext.HttpContext;

        /// <summary>
        /// http请求
        /// </summary>
        public HttpRequest Request => this.HttpContext.Request;

        /// <summary>
        /// 从请求的查询参数创建查询条件，参数名与<typeparamref name="T"/>的属性名对应
        /// </summary>
        /// <param name="fuzzy">字符串是否使用包含匹配</param>
        protected Expression<Func<T, bool>> GetQueryPredicate<T>(bool fuzzy = false)
        {
            var parameter = Expression.Parameter(typeof(T), "item");
            Expression body = Expression.Constant(true);
            foreach (var (key, values) in this.Request.Query)
            {
                var value = values.ToString();
                var property = typeof(T).GetProperty(key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (property == null || string.IsNullOrEmpty(value))
                {
                    continue;
                }

                var member = Expression.Property(parameter, property);
                Expression condition;
                if (property.PropertyType == typeof(string))
                {
                    condition = fuzzy
                        ? Expression.AndAlso(Expression.NotEqual(member, Expression.Constant(null, typeof(string))), Expression.Call(member, nameof(string.Contains), null, Expression.Constant(value)))
                        : Expression.Equal(member, Expression.Constant(value));
                }
                else
                {
                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    var typed = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
                    condition = Expression.Equal(member, Expression.Constant(typed, property.PropertyType));
                }
                body = Expression.AndAlso(body, condition);
            }
            return Expression.Lambda<Func<T, bool>>(body, parameter);
        }
    }

    /// <summary>
    /// 将异常转换为<see cref="ApiResult"/>的过滤器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ApiResultExceptionFilterAttribute : Attribute, IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var exception = context.Exception is AggregateException aggregate ? aggregate.GetBaseException() : context.Exception;
            var code = exception is ArgumentException ? Code.ParameterError : Code.ServiceError;
            context.Result = new ObjectResult(new ApiResult<object> { Code = code, Message = exception.Message });
            context.ExceptionHandled = true;
        }
    }

    /// <summary>
    /// 模型验证失败时以<see cref="ApiResult"/>回复参数错误，先于[ApiController]的400回复
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ApiResultModelStateFilterAttribute : Attribute, IActionFilter, IOrderedFilter
    {
        public int Order => -3000;

        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.ModelState.IsValid == false)
            {
                var error = context.ModelState.Values.SelectMany(item => item.Errors).First();
                var message = string.IsNullOrEmpty(error.ErrorMessage) ? error.Exception?.Message : error.ErrorMessage;
                context.Result = new ObjectResult(new ApiResult<object> { Code = Code.ParameterError, Message = message });
            }
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }

    /// <summary>
    /// 中间件基类
    /// </summary>
    public abstract class Middleware
    {
        private readonly RequestDelegate next;

        protected Middleware(RequestDelegate next)
        {
            this.next = next;
        }

        /// <summary>
        /// 执行下一个中间件
        /// </summary>
        protected Task Next(HttpContext httpContext) => this.next(httpContext);

        /// <summary>
        /// 执行中间件
        /// </summary>
        public abstract Task InvokeAsync(HttpContext httpContext);
    }
}
