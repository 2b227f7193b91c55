/*
 * Lets Entity Framework Core design-time tools build a SqlDbContext outside the running app. It
 * reads dbsettings.json, runs the same AddSqlDbContext registration the app uses, and resolves the
 * context from a throwaway service provider, so the tools get the same provider, timeout and
 * migrations assembly.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Domain
{
    public class SqlDbContextDesignTimeFactory : IDesignTimeDbContextFactory<SqlDbContext>
    {

        public SqlDbContext CreateDbContext(string[] args)
        {
            // The JSON file is added as required, so a missing dbsettings.json throws here before
            // any service is registered.
            var configuration = new ConfigurationBuilder().AddJsonFile("dbsettings.json").Build();
            var services = new ServiceCollection();
            services.AddSqlDbContext(configuration);
            var sp = services.BuildServiceProvider();
            return sp.GetService<SqlDbContext>();
        }
    }
}
