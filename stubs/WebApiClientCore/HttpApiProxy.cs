// Stand-in for WebApiClientCore: the run-time implementation of an HTTP-API interface (DispatchProxy)
// and the request pipeline: action attributes (by OrderIndex), parameters, return attribute, filters,
// send, return attribute on the response, filters on the response. Every failure reaches the caller
// as HttpRequestException(message, inner).
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using WebApiClientCore.Attributes;

namespace WebApiClientCore
{
    /// <summary>
    /// 接口的运行时代理
    /// </summary>
    internal class HttpApiProxy : DispatchProxy
    {
        private static readonly ConcurrentDictionary<MethodInfo, ApiAction> actions = new();

        private Type interfaceType = default!;
        private IServiceProvider serviceProvider = default!;
        private HttpClient httpClient = default!;
        private HttpApiOptions options = default!;

        /// <summary>
        /// 创建接口的实例
        /// </summary>
        internal static THttpApi Create<THttpApi>(IServiceProvider serviceProvider, HttpClient httpClient, HttpApiOptions options)
        {
            var api = DispatchProxy.Create<THttpApi, HttpApiProxy>();
            var proxy = (HttpApiProxy)(object)api!;
            proxy.interfaceType = typeof(THttpApi);
            proxy.serviceProvider = serviceProvider;
            proxy.httpClient = httpClient;
            proxy.options = options;
            return api;
        }

        /// <summary>
        /// 执行接口方法
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var action = actions.GetOrAdd(targetMethod!, method => new ApiAction(this.interfaceType, method));
            return action.CreateReturn(() => this.ExecuteAsync(action, args ?? Array.Empty<object?>()));
        }

        private async Task<object?> ExecuteAsync(ApiAction action, object?[] args)
        {
            var httpContext = new HttpContext(this.httpClient, this.serviceProvider, this.options);
            var context = new ApiRequestContext(httpContext, action.Descriptor, args);
            try
            {
                foreach (var item in action.Actions)
                {
                    await item.OnRequestAsync(context);
                }

                foreach (var parameter in action.Parameters)
                {
                    var parameterContext = new ApiParameterContext(context, parameter);
                    var attributes = parameter.GetCustomAttributes<ApiParameterAttribute>(true).ToArray();
                    if (parameterContext.ParameterValue is IApiParameter apiParameter)
                    {
                        await apiParameter.OnRequestAsync(parameterContext);
                    }
                    else if (attributes.Length == 0)
                    {
                        await PathQueryAttribute.Default.OnRequestAsync(parameterContext);
                    }

                    foreach (var attribute in attributes)
                    {
                        await attribute.OnRequestAsync(parameterContext);
                    }
                }

                await action.Return.OnRequestAsync(context);
                foreach (var filter in action.Filters)
                {
                    await filter.OnRequestAsync(context);
                }

                httpContext.ResponseMessage = await this.httpClient.SendAsync(httpContext.RequestMessage);
                var responseContext = new ApiResponseContext(context);
                try
                {
                    await action.Return.OnResponseAsync(responseContext);
                }
                catch (Exception ex)
                {
                    responseContext.Exception = ex;
                }

                foreach (var filter in action.Filters)
                {
                    await filter.OnResponseAsync(responseContext);
                }

                if (responseContext.Exception != null)
                {
                    ExceptionDispatchInfo.Throw(responseContext.Exception);
                }
                return responseContext.Result;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpRequestException(ex.Message, ex);
            }
            finally
            {
                httpContext.RequestMessage.Dispose();
                httpContext.ResponseMessage?.Dispose();
            }
        }

        /// <summary>
        /// 一个接口方法的特性和返回方式
        /// </summary>
        private sealed class ApiAction
        {
            public ApiActionDescriptor Descriptor { get; }
            public ApiActionAttribute[] Actions { get; }
            public ParameterInfo[] Parameters { get; }
            public ApiReturnAttribute Return { get; }
            public ApiFilterAttribute[] Filters { get; }
            public Func<Func<Task<object?>>, object> CreateReturn { get; }

            public ApiAction(Type interfaceType, MethodInfo method)
            {
                var attributes = method.GetCustomAttributes(true).Concat(method.DeclaringType!.GetCustomAttributes(true)).ToArray();
                this.Actions = attributes.OfType<ApiActionAttribute>().OrderBy(item => item.OrderIndex).ToArray();
                this.Filters = attributes.OfType<ApiFilterAttribute>().OrderBy(item => item.OrderIndex).ToArray();
                // Only the first return attribute found is used here, and the JSON one takes its
                // place when there is none. The real WebApiClientCore keeps several return
                // attributes and chooses the one whose accepted content type matches the response.
                this.Return = attributes.OfType<ApiReturnAttribute>().FirstOrDefault() ?? new JsonReturnAttribute();
                this.Parameters = method.GetParameters();

                var returnType = method.ReturnType;
                var definition = returnType.IsGenericType ? returnType.GetGenericTypeDefinition() : null;
                // Only ITask<T> is accepted here, and any other return type throws
                // NotSupportedException. The real WebApiClientCore also accepts Task<T> as an
                // interface method's return type.
                if (definition != typeof(ITask<>))
                {
                    throw new NotSupportedException($"{interfaceType.Name}.{method.Name}的返回类型必须是ITask<T>");
                }

                var dataType = returnType.GetGenericArguments()[0];
                var factory = typeof(ApiAction).GetMethod(nameof(CreateITask), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(dataType);
                this.CreateReturn = factory.CreateDelegate<Func<Func<Task<object?>>, object>>();
                this.Descriptor = new ApiActionDescriptor(interfaceType, method, dataType);
            }

            private static object CreateITask<T>(Func<Task<object?>> invoker)
            {
                return new ActionTask<T>(() => CastAsync<T>(invoker()));
            }

            private static async Task<T> CastAsync<T>(Task<object?> task)
            {
                return await task is T result ? result : default!;
            }
        }
    }
}
