/*
 * Sets up the dependency container and the HTTP pipeline. It registers services found in three
 * assemblies, the database context, cookie authentication, HTTP API clients and controllers whose
 * model errors come back as API results. It also registers a singleton local MQTT server wired to
 * connection and subscription handlers, plus the hosted services. MaxBodySize is applied both to
 * multipart forms and to Kestrel. The HTTP port and the MQTT port are both read from the
 * ListenOptions:Tcp configuration section.
 */
using Application;
using Application.BaiduAis;
using Application.Iots;
using Application.ThirdClouds;
using Core;
using Core.Web;
using Application.CloudMqtts;
using Application.LocalMqtts;
using Application.LocalNetworks;
using Domain;
using HostApp.HostedServices;
using HostApp.Midlewares;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MQTTnet.Server;
using Principal;
using System;
using System.Linq;

namespace HostApp
{
    public class Startup
    {
        /// <summary>
        /// 上传文件的大小限制
        /// </summary>
        private const long MaxBodySize = 1024L * 1024 * 1024;

        public IConfiguration Configuration { get; }

        public Startup(IConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // AddDependencies scans these assemblies: this host, the assembly that defines
            // ListenOptions, and the machine API assembly.
            var assemblies = new[] { typeof(Startup).Assembly, typeof(ListenOptions).Assembly, typeof(MachineApi.IApiResult).Assembly };
            services.AddDependencies(this.Configuration, assemblies);
            services.AddSqlDbContext(this.Configuration);
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddScoped<IUserAccessor, HttpUserAccessor>();
            // Each request scope gets its IP manager from the IpFactory service, not from a
            // constructor.
            services.AddScoped(serviceProvider => serviceProvider.GetRequiredService<IpFactory>().CreateIpManager());
            // Every concrete class in that assembly that implements ICloudMqttMessageHandler is
            // registered as a singleton under the interface, so resolving all handlers returns
            // each of them and a new handler class needs no change here.
            foreach (var handlerType in typeof(ICloudMqttMessageHandler).Assembly.GetTypes().Where(item => item.IsClass && !item.IsAbstract && typeof(ICloudMqttMessageHandler).IsAssignableFrom(item)))
            {
                services.AddSingleton(typeof(ICloudMqttMessageHandler), handlerType);
            }

            // Keys are kept in a directory, so authentication cookies issued before a restart can
            // still be decrypted after it.
            services.AddDataProtection().PersistKeysToFileSystem(DataProtectionKey.Directory);
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
            services.Configure<FormOptions>(options => options.MultipartBodyLengthLimit = MaxBodySize);
            // PostConfigure runs after all Configure callbacks, so this body limit and the listen
            // address override earlier Kestrel settings. The server listens on every network
            // interface at the configured port.
            services.PostConfigure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
            {
                options.Limits.MaxRequestBodySize = MaxBodySize;
                options.ListenAnyIP(this.Configuration.GetValue<int>("ListenOptions:Tcp:Http"));
            });

            services.AddHttpApi<IBaidubceFaceApi>();
            services.AddClientCredentialsTokenProvider<IBaidubceFaceApi>();
            services.AddHttpApi<IIotApi>();
            services.AddHttpApi<IThirdCloudApi>();
            services.AddHttpMouseClient();

            // With this option, a non-nullable reference parameter is not treated as required;
            // only explicit attributes make it required.
            services.AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
                .AddApplicationPart(typeof(MachineApi.IApiResult).Assembly)
                .ConfigureApiBehaviorOptions(options => options.InvalidModelStateResponseFactory = context =>
                {
                    // 参数错误以各自的接口结果回复
                    var message = context.ModelState.Values.SelectMany(item => item.Errors).Select(item => item.ErrorMessage).FirstOrDefault();
                    // Only the first model-state error message is sent, and it is null when none
                    // exists. Actions on MachineApi controllers get a MachineApi result and fill
                    // Msg. All other actions get the core ApiResult and fill Message. Both results
                    // are created through CreateDeclaredResult from the action descriptor.
                    if (context.ActionDescriptor is ControllerActionDescriptor action && typeof(MachineApi.ApiController).IsAssignableFrom(action.ControllerTypeInfo))
                    {
                        var machineResult = context.ActionDescriptor.CreateDeclaredResult<MachineApi.IApiResult>(new MachineApi.ApiResult<object>());
                        machineResult.Code = MachineApi.Code.ParameterError;
                        machineResult.Msg = message;
                        return new ObjectResult(machineResult);
                    }
                    var result = context.ActionDescriptor.CreateDeclaredResult<ApiResult>(new ApiResult<object>());
                    result.Code = Code.ParameterError;
                    result.Message = message;
                    return new ObjectResult(result);
                })
                .AddJsonOptions(options => options.JsonSerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonLocalDateTimeConverter("yyyy-MM-dd HH:mm:ss")))
                .AddJsonOptions(options => options.JsonSerializerOptions.Converters.Add(new FormToJsonValueConverter()))
                .AddStringTrim<StringTrimFlagAttribute>();

            // 本地mqtt服务
            var mqttPort = this.Configuration.GetValue<int>("ListenOptions:Tcp:Mqtt");
            // The MQTT server listens on its default endpoint at the port read above.
            services.Configure<MqttServerOptionsBuilder>(builder => builder.WithDefaultEndpoint().WithDefaultEndpointPort(mqttPort));
            // The server is created once, on first resolution. Its connection validation, connect
            // and disconnect handlers and the subscription provider are attached before it is
            // returned, so every consumer gets a server that is already wired.
            services.AddSingleton(serviceProvider =>
            {
                // CurrentValue is read only at this point, so later option changes do not rebuild
                // the server.
                var options = serviceProvider.GetRequiredService<IOptionsMonitor<MqttServerOptionsBuilder>>().CurrentValue.Build();
                var mqttServer = new MqttServerFactory().CreateMqttServer(options);
                var validator = serviceProvider.GetRequiredService<MqttClientIdIConflictProvider>();
                var stateHandler = serviceProvider.GetRequiredService<LocalMqttClientStateHandler>();
                mqttServer.ValidatingConnectionAsync += validator.ValidateConnectionAsync;
                mqttServer.ClientConnectedAsync += stateHandler.HandleClientConnectedAsync;
                mqttServer.ClientDisconnectedAsync += stateHandler.HandleClientDisconnectedAsync;
                serviceProvider.GetRequiredService<MqttSubscriptionProvider>().Attach(mqttServer);
                return mqttServer;
            });

            // 后台服务，按启动顺序添加
            services.AddHostedService<EnvironmentHostedService>();
            // Hosted services are started in the order they are registered, and each StartAsync is
            // awaited before the next begins. On Windows, the uninstall service therefore runs
            // between the environment setup and the database migration.
            if (OperatingSystem.IsWindows())
            {
                services.AddHostedService<V1UninstallHostedService>();
            }
            // Database migration is registered ahead of every service that follows, so its
            // StartAsync finishes before theirs begin.
            services.AddHostedService<DbMigrationHostedService>();
            services.AddHostedService<MachineStateBackgroundService>();
            services.AddHostedService<LocalMqttBackgroundService>();
            services.AddHostedService<UdpBroadcastBackgroundervice>();
            services.AddHostedService<CloudMqttBackgroundService>();
            services.AddHostedService<V1MigrateBackgroundService>();
            // The firewall service is registered only on Windows, after the cloud MQTT and v1
            // migration services.
            if (OperatingSystem.IsWindows())
            {
                services.AddHostedService<FirewallBackgroundService>();
            }
            services.AddHostedService<RtspBackgroundService>();
            services.AddHostedService<BaiduceNetworkBackgroundService>();
            services.AddHostedService<AutoUpgradeBackgroundService>();
            services.AddHostedService<DbBackupBackgroundService>();
            services.AddHostedService<LogsCleanBackgroundService>();
        }

        public void Configure(IApplicationBuilder app)
        {
            // Added first, so it sees every request before static files, routing and controllers.
            app.UseMiddleware<UpgradeLimitMiddleware>();

            var contentTypeProvider = new FileExtensionContentTypeProvider();
            // The default provider has no entry for .apk, so one is added with the Android package
            // type.
            contentTypeProvider.Mappings[".apk"] = "application/vnd.android.package-archive";
            // 设备上传的文件保留其扩展名，未知类型也可下载
            app.UseStaticFiles(new StaticFileOptions { ContentTypeProvider = contentTypeProvider, ServeUnknownFileTypes = true });

            // Authentication and FormToJsonBodyMiddleware come after routing, so the chosen
            // endpoint is already known when they run, and both run before the controllers
            // execute.
            app.UseRouting();
            app.UseAuthentication();
            app.UseMiddleware<FormToJsonBodyMiddleware>();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
