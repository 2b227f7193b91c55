using System.Data.Common;
using Domain;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Domain.Tests
{
    /// <summary>
    /// 迁移测试：一个新的SQLite文件经迁移后与当前模型一致，逐步升级、降级都与各迁移的目标模型一致
    /// </summary>
    public class MigrationTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own file under the temp folder, so tests never share a
        /// database; Dispose deletes the file.
        /// </summary>
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), $"migration-{Guid.NewGuid():N}.db");
        private readonly ServiceProvider services;

        public MigrationTests()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["SqlDbContext:DbType"] = "Sqlite",
                ["SqlDbContext:ConnectionString"] = $"Data Source={this.dbFile}",
            }).Build();
            // The provider is built once per instance, and each test opens scopes from it to get
            // SqlDbContext instances.
            this.services = new ServiceCollection().AddSqlDbContext(configuration).BuildServiceProvider();
        }

        [Fact]
        public async Task MigrateAsync_FreshFile_GivesTheModelSchemaAndEverySetReadsAndWrites()
        {
            using (var scope = this.services.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
                await db.Database.MigrateAsync();

                Assert.Empty(await db.Database.GetPendingMigrationsAsync());
                // No pending model changes means the snapshot of the last migration matches the
                // model in code.
                Assert.False(db.Database.HasPendingModelChanges());
                var model = db.GetService<IDesignTimeModel>().Model;
                // The last key is taken as the newest migration, which relies on the keys being
                // ordered by migration id, as the second test's check that the first id ends in
                // _init also does.
                var lastTarget = this.TargetModel(db, db.GetService<IMigrationsAssembly>().Migrations.Keys.Last());
                // The newest migration's target model and the current model must give no migration
                // operations between them.
                Assert.Empty(db.GetService<IMigrationsModelDiffer>().GetDifferences(lastTarget.GetRelationalModel(), model.GetRelationalModel()));
                // The schema the migrations actually created in the file must equal the schema
                // created straight from the model.
                Assert.Equal(this.SchemaOf(db, model), ReadSchema(db.Database.GetDbConnection()));

                foreach (var set in DbSets())
                {
                    // Each entity is made with its parameterless constructor and every writable
                    // string property is set to "1", so each set gets a row with Id "1" and no
                    // null strings; string foreign keys then point at the row with that Id saved
                    // to the referenced set in the same SaveChangesAsync call.
                    var entity = Activator.CreateInstance(set.PropertyType.GetGenericArguments()[0])!;
                    foreach (var property in entity.GetType().GetProperties().Where(item => item.PropertyType == typeof(string) && item.CanWrite))
                    {
                        property.SetValue(entity, "1");
                    }
                    db.Add(entity);
                }
                await db.SaveChangesAsync();
            }

            // A new scope gives a context that tracks nothing, so the rows below are read from the
            // file and not from the first context.
            using (var scope = this.services.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
                foreach (var set in DbSets())
                {
                    // Each DbSet is also an IQueryable, and Cast<object> lets its rows be listed
                    // without naming the entity type.
                    var rows = ((IQueryable)set.GetValue(db)!).Cast<object>().ToList();
                    // Each set must hold exactly the one row written above, and its Id must read
                    // back as "1".
                    Assert.Equal("1", Assert.Single(rows).GetType().GetProperty("Id")!.GetValue(rows[0]));
                }
            }
        }

        [Fact]
        public async Task MigrateAsync_StepByStepUpAndDownToNothing_MatchesEachTargetModel()
        {
            using var scope = this.services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
            var migrator = db.GetService<IMigrator>();
            var connection = db.Database.GetDbConnection();
            var ids = db.GetService<IMigrationsAssembly>().Migrations.Keys.ToArray();
            // The first migration is expected to be the one whose id ends in _init.
            Assert.EndsWith("_init", ids[0]);

            // Walks up through every migration and back down: with ids a, b and c the targets are
            // a, b, c, b, a, and migrating to an earlier id reverts the later ones.
            foreach (var id in ids.Concat(ids.Reverse().Skip(1)))
            {
                await migrator.MigrateAsync(id);
                // The id is prefixed to both sides so that a failed comparison shows which step
                // went wrong.
                Assert.Equal(id + this.SchemaOf(db, this.TargetModel(db, id)), id + ReadSchema(connection));
            }

            // Target "0" reverts every migration; the migration history table that may remain is
            // skipped by ReadSchema, so the expected text is empty.
            await migrator.MigrateAsync("0");
            Assert.Equal(string.Empty, ReadSchema(connection));

            // Migrating up again from an empty database must reach the current model's schema.
            await db.Database.MigrateAsync();
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
            Assert.Equal(this.SchemaOf(db, db.GetService<IDesignTimeModel>().Model), ReadSchema(connection));
        }

        private static IEnumerable<System.Reflection.PropertyInfo> DbSets()
        {
            return typeof(SqlDbContext).GetProperties().Where(item => item.PropertyType.IsGenericType && item.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>));
        }

        /// <summary>
        /// Builds the migration class for the id and takes its TargetModel. A mutable model is
        /// finalized first, and the model is initialized with designTime set to true to match the
        /// IDesignTimeModel it is compared with; GetRelationalModel is called on the result.
        /// </summary>
        private IModel TargetModel(SqlDbContext db, string id)
        {
            var assembly = db.GetService<IMigrationsAssembly>();
            IModel model = assembly.CreateMigration(assembly.Migrations[id], db.Database.ProviderName!).TargetModel!;
            if (model is IMutableModel mutable)
            {
                model = mutable.FinalizeModel();
            }
            return db.GetService<IModelRuntimeInitializer>().Initialize(model, designTime: true);
        }

        /// <summary>
        /// 由模型直接建库（内存库），读出其结构
        /// </summary>
        private string SchemaOf(SqlDbContext db, IModel model)
        {
            // A separate in-memory database starts empty, so only the model's own tables appear in
            // the schema read from it.
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            // Diffing from null gives the operations that create the whole model; the provider's
            // SQL generator turns them into commands that run one by one.
            var operations = db.GetService<IMigrationsModelDiffer>().GetDifferences(null, model.GetRelationalModel());
            foreach (var command in db.GetService<IMigrationsSqlGenerator>().Generate(operations, model))
            {
                using var sql = connection.CreateCommand();
                sql.CommandText = command.CommandText;
                sql.ExecuteNonQuery();
            }
            return ReadSchema(connection);
        }

        /// <summary>
        /// 表的列（类型、非空、主键）、索引（唯一、列）与外键（引用、删除行为），不含EF的迁移记录表
        /// </summary>
        private static string ReadSchema(DbConnection connection)
        {
            // A connection taken from the context may still be closed, so it is opened here before
            // the query.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }
            using var command = connection.CreateCommand();
            // The CTE keeps user tables only: the '!' escape is needed because '_' is a LIKE
            // wildcard, and SQLite's own sqlite_ tables and the __EFMigrations tables are
            // excluded. The query then gives one line per column (type, not-null flag, primary-key
            // position), per index (unique flag and its columns) and per foreign key (referenced
            // table and column, delete action).
            command.CommandText = """
                WITH t AS (SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_EFMigrations%' ESCAPE '!')
                SELECT t.name || '.' || p.name || ' ' || p.type || ' notnull=' || p."notnull" || ' pk=' || p.pk FROM t, pragma_table_info(t.name) p
                UNION ALL
                SELECT t.name || ' index ' || i.name || ' unique=' || i."unique" || ' (' || (SELECT group_concat(c.name) FROM pragma_index_info(i.name) c) || ')' FROM t, pragma_index_list(t.name) i
                UNION ALL
                SELECT t.name || ' fk ' || f."from" || ' -> ' || f."table" || '.' || f."to" || ' ' || f.on_delete FROM t, pragma_foreign_key_list(t.name) f
                """;
            var schema = new List<string>();
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                schema.Add(reader.GetString(0));
            }
            // Sorting ordinally makes the text independent of the order SQLite returns rows in;
            // each line is prefixed with a newline, so a database with no tables gives an empty
            // string.
            schema.Sort(StringComparer.Ordinal);
            return string.Concat(schema.Select(item => "\n" + item));
        }

        public void Dispose()
        {
            this.services.Dispose();
            // Pooled SQLite connections can keep the file open, so the pools are cleared before
            // File.Delete.
            SqliteConnection.ClearAllPools();
            File.Delete(this.dbFile);
        }
    }
}
