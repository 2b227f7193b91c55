// Stand-in for the author's utility library "Core": service and options markers, and the scanning that registers them.
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Core
{
    /// <summary>
    /// 单例服务标记，按自身类型注册
    /// </summary>
    public interface ISingletonDependency { }

    /// <summary>
    /// 作用域服务标记，按自身类型注册
    /// </summary>
    public interface IScopedDependency { }

    /// <summary>
    /// 选项标记，从与类名同名的配置节绑定
    /// </summary>
    public interface IConfigureOptions { }

    /// <summary>
    /// 服务注册拓展
    /// </summary>
    public static class DependencyServiceCollectionExtensions
    {
        static readonly MethodInfo configureMethod = typeof(DependencyServiceCollectionExtensions).GetMethod(nameof(ConfigureOptions), BindingFlags.NonPublic | BindingFlags.Static)!;

        /// <summary>
        /// 扫描程序集，注册标记的服务，并将选项绑定到与类名同名的配置节
        /// </summary>
        public static IServiceCollection AddDependencies(this IServiceCollection services, IConfiguration configuration, params Assembly[] assemblies)
        {
            foreach (var type in assemblies.SelectMany(item => item.GetTypes()).Where(item => item.IsClass && !item.IsAbstract && !item.IsGenericTypeDefinition))
            {
                if (typeof(ISingletonDependency).IsAssignableFrom(type))
                {
                    services.TryAddSingleton(type);
                }
                else if (typeof(IScopedDependency).IsAssignableFrom(type))
                {
                    services.TryAddScoped(type);
                }
                if (typeof(IConfigureOptions).IsAssignableFrom(type))
                {
                    configureMethod.MakeGenericMethod(type).Invoke(null, new object[] { services, configuration.GetSection(type.Name) });
                }
            }
            return services;
        }

        static void ConfigureOptions<TOptions>(IServiceCollection services, IConfiguration section) where TOptions : class
        {
            services.Configure<TOptions>(section);
        }
    }
}
