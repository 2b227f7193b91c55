using Domain;
using Domain.Models;
using HostApp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Application.Tests;

/// <summary>
/// The application's services as the host's Startup registers them, on a fresh SQLite file whose schema comes from EnsureCreated.
/// </summary>
public sealed class AppServices : IDisposable
{
    private readonly string dbFile = Path.Combine(Path.GetTempPath(), $"app-tests-{Guid.NewGuid():N}.db");

    public ServiceProvider Services { get; }

    public AppServices()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["SqlDbContext:DbType"] = "Sqlite",
            ["SqlDbContext:ConnectionString"] = $"Data Source={this.dbFile};Pooling=false",
        }).Build();

        var services = new ServiceCollection();
        services.AddLogging();
        new Startup(configuration).ConfigureServices(services);
        this.Services = services.BuildServiceProvider();

        using var scope = this.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SqlDbContext>();
        db.Database.EnsureCreated();
        db.RoomStruct.Add(new RoomStruct { Id = "RS0", Name = "小区", FullName = "小区" });
        db.SaveChanges();
    }

    /// <summary>
    /// Runs the action in a new request scope and disposes the scope afterwards.
    /// </summary>
    public async Task<T> InScopeAsync<T>(Func<IServiceProvider, Task<T>> action)
    {
        using var scope = this.Services.CreateScope();
        return await action(scope.ServiceProvider);
    }

    public void Dispose()
    {
        this.Services.Dispose();
        File.Delete(this.dbFile);
    }
}
