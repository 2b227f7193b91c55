using Application;
using Application.LocalMqtts;
using Application.LocalNetworks;
using Core;
using Domain;
using Domain.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet.Server;
using System.Net;
using System.Net.Sockets;

namespace Application.Tests;

/// <summary>
/// The application's services as the host registers them, on a fresh SQLite file whose schema comes from EnsureCreated.
/// </summary>
public sealed class AppServices : IDisposable
{
    private readonly string dbFile = Path.Combine(Path.GetTempPath(), $"app-tests-{Guid.NewGuid():N}.db");

    public ServiceProvider Services { get; }

    public int MqttPort { get; } = GetFreePort();

    public AppServices()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["SqlDbContext:DbType"] = "Sqlite",
            ["SqlDbContext:ConnectionString"] = $"Data Source={this.dbFile};Pooling=false",
        }).Build();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddMemoryCache();
        services.AddDependencies(configuration, typeof(ListenOptions).Assembly);
        services.AddSqlDbContext(configuration);
        services.AddSingleton(sp =>
        {
            // joined as the host joins it; started only by the tests that connect to it
            var mqttServer = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(this.MqttPort).Build());
            var stateHandler = sp.GetRequiredService<LocalMqttClientStateHandler>();
            mqttServer.ValidatingConnectionAsync += sp.GetRequiredService<MqttClientIdIConflictProvider>().ValidateConnectionAsync;
            mqttServer.ClientConnectedAsync += stateHandler.HandleClientConnectedAsync;
            mqttServer.ClientDisconnectedAsync += stateHandler.HandleClientDisconnectedAsync;
            sp.GetRequiredService<MqttSubscriptionProvider>().Attach(mqttServer);
            return mqttServer;
        });
        services.AddScoped(sp => sp.GetRequiredService<IpFactory>().CreateIpManager());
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

    private static int GetFreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        this.Services.Dispose();
        File.Delete(this.dbFile);
    }
}
