/*
 * Settings bound from the "SqlDbContext" configuration section; CommandTimeout is in seconds and
 * PoolSize caps pooled context instances.
 */
namespace Domain
{
    public class SqlDbContextOptions
    {
        public DbType DbType { get; set; }

        public string ConnectionString { get; set; }

        public int CommandTimeout { get; set; } = 60;

        public int PoolSize { get; set; } = 128;
    }
}
