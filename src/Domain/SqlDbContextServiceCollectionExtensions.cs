/*
 * Registers SqlDbContext as a pooled context. The options come from the "SqlDbContext"
 * configuration section, and SQLite is the only accepted database type. Both the design-time
 * factory and the app call this, so they share one configuration path.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Domain
{
    public static class SqlDbContextServiceCollectionExtensions
    {
        public static IServiceCollection AddSqlDbContext(this IServiceCollection services, IConfiguration configuration)
        {
            // Requires a "SqlDbContext" section in the configuration, because dbOptions is
            // dereferenced without a check inside the options callback.
            var dbOptions = configuration.GetSection("SqlDbContext").Get<SqlDbContextOptions>();
            // Migrations are looked up in the assembly that holds this class, not in the startup
            // assembly.
            var assembly = typeof(SqlDbContextServiceCollectionExtensions).Assembly.FullName;

            return services.AddDbContextPool<SqlDbContext>(builder =>
            {
                // Any other DbType throws NotSupportedException when the options callback runs,
                // not when services are registered.
                if (dbOptions.DbType == DbType.Sqlite)
                {
                    builder.UseSqlite(dbOptions.ConnectionString, c =>
                    {
                        // With relational nulls, comparisons in queries follow SQL null rules and
                        // EF adds no C#-style null checks.
                        c.UseRelationalNulls(true);

                        c.CommandTimeout(dbOptions.CommandTimeout);

                        c.MigrationsAssembly(assembly);
                    });
                }
                else
                    throw new NotSupportedException($"NotSupported dbType: {dbOptions.DbType}");

            }, dbOptions.PoolSize);
        }
    }
}
