/*
 * Decides from the command-line arguments how the process runs and, in service mode, builds and
 * runs the web host. Main asks GetRunType for a mode string, then hands off to the installer
 * custom-action path, the service path or RunAsManager. RunAsService exits if another service
 * instance is running. Otherwise it prepares the Access provider and the generated settings, then
 * configures logging, Blazor, Masa, scheduling, SqlSugar, hosted services, SignalR, controllers
 * and Kestrel before building the request pipeline. FilterSupportedCultures replaces culture
 * entries that cannot be resolved with the default culture before localization reads them.
 */
using System.Diagnostics;
using System.Globalization;
using Domain.Shared.Extensions;
using ObdaNo.Application.HostServices;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.Shared.Jobs;
using ObdaNo.Infrastructure.SqlSugar;
using ObdaNo.Web.Components.Server;
using ObdaNo.Web.Services;
using ObdaNo.Web.Setups;
using Furion;
using Furion.Localization;
using Furion.Schedule;
using Furion.UnifyResult;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.UnhandledExceptions;
using Masa.Blazor;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.SignalR;
using My.Extensions.Localization.Json;
using Serilog;

namespace ObdaNo.Web;

public static partial class Program
{
    public static void Main(string[] args)
    {
        // 获取运行模式
        var runType = GetRunType(args);

        // Mode names are compared ignoring case. The fallback in GetRunType strips "/type=", so
        // "/type=service" selects service mode. Empty arguments give null, and null or any unknown
        // value falls through to RunAsManager.
        if (string.Equals(runType, "CustomAction", StringComparison.OrdinalIgnoreCase))
        {
            RunAsCustomAction(args);
            return;
        }

        if (string.Equals(runType, "Service", StringComparison.OrdinalIgnoreCase))
        {
            RunAsService(args);
            return;
        }

        RunAsManager(args);
    }
    
    /// <summary>
    /// 根据调用参数获取运行模式
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string GetRunType(string[] args)
    {
        // 开发时运行
        if (Debugger.IsAttached && args.Length == 0)
        {
            // With a debugger attached and no arguments, the mode follows the installed service:
            // any status other than stopped returns "Service", and only a stopped service gives
            // "Manager".
            if (NssmHelper.GetServiceStatus("ObdaNo.Web.Service", null) != ServiceStatusEnum.SERVICE_STOPPED)
            {
                return "Service";
            }
            
            return "Manager";
        }
        
        // 高版本安装程序以自定义操作方式，来运行程序
        if (args is ["/Install" or "/Commit" or "/Rollback" or "/Uninstall",..])
        {
            // The list pattern matches only when the first argument is exactly one of the four
            // verbs, compared case-sensitively. Any later arguments are ignored for the match and
            // still passed on to CustomAction.Run.
            return "CustomAction";
        }

        // 低版本安装程序以参数方式传递运行方式
        return args.FirstOrDefault()?.Replace("/type=", "", StringComparison.OrdinalIgnoreCase);
    }
    
    /// <summary>
    /// 安装程序自定义操作模式
    /// </summary>
    /// <param name="args"></param>
    private static void RunAsCustomAction(string[] args) =>CustomAction.Run(args);
    
    /// <summary>
    /// 服务模式
    /// </summary>
    /// <param name="args"></param>
    private static void RunAsService(string[] args)
    {
        // 验证服务模式是否启动
        if (SingleAppHelper.CheckAppIsRun("ObdaNo.Web.Service"))
        {
            // A running instance already holds the service name, so this call returns without
            // building a second host.
            return;
        }
        
        // 添加Access支持
        SqlSugar.InstanceFactory.CustomAssemblies = [typeof(SqlSugar.Access.AccessProvider).Assembly];
        
        // 构建自定义配置文件
        AppSettingsXService.BuildAppSettingsX();

        // Content and web roots are fixed to the executable's directory rather than the current
        // working directory, so settings and wwwroot resolve beside the binaries.
        var builderOptions = new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
            WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot"),
        };

        var builderContainer = WebApplication.CreateBuilder(builderOptions);

        // 定义全局未捕获异常处理 - 只有报模板的消息才忽略
        builderContainer = builderContainer.RegisteredUnhandledExceptionHandle(
            false,
            [
                "Masa.Blazor.",
                "Microsoft.JSInterop.JSRuntime.InvokeAsync",
                "Microsoft.AspNetCore.Components.Server.Circuits.RemoteJSRuntime.EndInvokeDotNet"
            ]);


        //  启动Web服务（关闭自动注入）
        var builder = builderContainer.Inject((_, options) => 
        {
            // 禁用自动注册后台服务
            options.AutoRegisterBackgroundService = false;
        });

        // 过滤配置文件中不支持的语言代码，避免 CultureInfo.GetCultureInfo 抛出异常导致
        // 内置的区域性初始化器 ce.Initialize(Thread.CurrentThread) 被中断 → currentCulture 永久卡死在 zh-Hans
        builder.Configuration.FilterSupportedCultures();

        // 添加日志框架框
        builder.Logging.ClearProviders().AddSerilog(LoggerHelper.InitLogger(config =>
        {
            // Information is the general floor. ASP.NET Core logs only at Error, and the two
            // circuit categories only at Fatal. Schedule-service events are raised to Error and
            // then dropped entirely by the source-context filter.
            config.MinimumLevel.Is(Serilog.Events.LogEventLevel.Information)
                .MinimumLevel.Override("Microsoft.AspNetCore", Serilog.Events.LogEventLevel.Error)
                .MinimumLevel.Override("System.Logging.ScheduleService", Serilog.Events.LogEventLevel.Error) // 屏蔽 ScheduleService 调试日志
                .MinimumLevel.Override("Microsoft.AspNetCore.Components.Server.Circuits.CircuitHost", Serilog.Events.LogEventLevel.Fatal) // 禁用 CircuitHost 警告日志
                .MinimumLevel.Override("Microsoft.AspNetCore.Components.Server.Circuits.RemoteNavigationManager", Serilog.Events.LogEventLevel.Fatal) // 屏蔽 Blazor 导航弱引用警告
                .Filter.ByExcluding("StartsWith(SourceContext, 'System.Logging.ScheduleService')"); // 过滤 ScheduleService 调试日志
        }));

        builder.Services.AddRazorComponents()
            .AddInteractiveServerComponents();
        
                                    // 添加组件库Masa.Blaozr
                                    builder.Services.AddMasaBlazor(options =>
                                    {
                                        options.ConfigureSsr(ssr =>
                                        {
                                            ssr.Left = 256d;
                                            ssr.Top = 64d;
                                        });
                                    }, ServiceLifetime.Scoped);
        
        // GcJob fires every 600 seconds, which is once every ten minutes.
        builder.Services.AddSchedule(options =>
        {
            // 间隔执行
            options.AddJob<GcJob>("GcJob", Triggers.PeriodSeconds(600));
        });
        
        // 添加SqlSugar数据库
        builder.Services.AddSqlSugar(builder.Configuration);

                                    // These hosted services are registered by hand because the
                                    // Inject call above turned off automatic registration of
                                    // background services.
                                    builder.Services.AddHostedService<WebServiceHostedService>();
                                    builder.Services.AddHostedService<RoomInfoHostedService>();
                                    
                                    builder.Services.AddHostedService<CardStateHostedService>();
                                    
                                    // 添加 SignalR
                                    builder.Services.AddSignalR(options =>
                                    {
                                        // A client is dropped only after 24 hours with no message
                                        // from it. Incoming messages larger than 64 * 1024 =
                                        // 65,536 bytes are rejected.
                                        options.ClientTimeoutInterval = TimeSpan.FromHours(24);  // 24小时客户端超时
                                        options.MaximumReceiveMessageSize = 64 * 1024;     // 64KB 已经够大了
                                    });

        // Controller results go through RESTfulResultProvider. JSON localization reads resources
        // from the path the localization settings supply. The null naming policy keeps property
        // names as declared, so "UserName" is not serialized as "userName".
        builder.Services.AddControllers()
            .AddInjectWithUnifyResult<RESTfulResultProvider>()
            .AddAppLocalization(settings =>
            {
                builder.Services.AddJsonLocalization(options => options.ResourcesPath = settings.ResourcesPath);
            })
            .AddJsonOptions(opt =>
            {
                // 设置JSON序列化时使用原始属性名
                opt.JsonSerializerOptions.PropertyNamingPolicy = null;
            });

        // 配置http和https端口
        builder.WebHost.ConfigureKestrel(serverOptions =>
        {
            // A port of 0 means no endpoint receives a certificate, so every listener stays plain
            // HTTP.
            var httpsPort = builder.Configuration.GetHttpsPort();

            if (httpsPort == 0)
            {
                return;
            }
            
            // 监听特定端口上的 HTTPS 流量
            serverOptions.ConfigureEndpointDefaults(listenOptions =>
            {
                // 监听特定端口上的 HTTPS 流量
                if (listenOptions.IPEndPoint is { } ipEndPoint && ipEndPoint.Port == httpsPort)
                {
                    // Only the endpoint on the configured HTTPS port gets the certificate. The
                    // path is concatenated directly, so it relies on BaseDirectory ending with a
                    // separator. The certificate's password is the setting CertificatePassword.
                    listenOptions.UseHttps($"{AppContext.BaseDirectory}Resources\\tx.pfx", builder.Configuration["CertificatePassword"]);
                }
            });
        });
        
        // Middleware below runs in registration order. Error handling and status-code re-execution
        // come first so they can handle failures from everything registered after them.
        var webApplication = builder.Build();

        // 配置请求管道中间件
        if (webApplication.Environment.IsDevelopment())
        {
            webApplication.UseDeveloperExceptionPage();
        }
        else
        {
            webApplication.UseExceptionHandler("/Error", createScopeForErrors: true);
        }

        // Responses with an error status and no body, such as a 404, are re-executed against
        // /not-found.
        webApplication.UseStatusCodePagesWithReExecute("/not-found");

        // 启用地域语言
        webApplication.UseAppLocalization();

        // 反伪造
        webApplication.UseAntiforgery();

        // 静态文件
        webApplication.UseStaticFiles();

        webApplication.UseInject();
        webApplication.MapControllers();

        // SignalR clients connect to ServerHub at /ServerHub.
        webApplication.MapHub<ServerHub>("/ServerHub");

        webApplication.MapRazorComponents<Components.Server.App>()
            .AddInteractiveServerRenderMode();

        // Run blocks until the host shuts down. If it throws, the message is sent over the named
        // pipe named after the service, and StopAsync is started without being awaited.
        try
        {
            webApplication.Run();
        }
        catch (Exception ex)
        {
            SingleAppHelper.SendMessageToNamedPipeSync("ObdaNo.Web.Service", ex.Message);
            _ = webApplication.StopAsync();
        }
    }
    
    /// <summary>
    /// 过滤不支持的语言文化代码，防止 CultureInfo.GetCultureInfo 抛出 CultureNotFoundException
    /// 导致内置区域性初始化器 ce.Initialize(Thread.CurrentThread) 被中断，
    /// 进而使 CurrentCulture 永久卡死在 zh-Hans 无法更新
    /// </summary>
    private static ConfigurationManager FilterSupportedCultures(this ConfigurationManager config)
    {
        // A missing section yields an empty array, so the loop does nothing and no configuration
        // is added.
        var cultures = config.GetSection("LocalizationSettings:SupportedCultures").Get<string[]>() ?? [];
        var defaultCulture = config["LocalizationSettings:DefaultCulture"] ?? "zh-Hans";

        var fallback = new Dictionary<string, string>();

        // Cultures are probed by index so that a failing entry can be overwritten at exactly the
        // same configuration key.
        for (var i = 0; i < cultures.Length; i++)
        {
            try
            {
                CultureInfo.GetCultureInfo(cultures[i]);
            }
            catch (CultureNotFoundException)
            {
                // For example, if entry 1 fails to resolve, the key
                // "LocalizationSettings:SupportedCultures:1" is set to the default culture, which
                // is zh-Hans when none is configured.
                fallback[$"LocalizationSettings:SupportedCultures:{i}"] = defaultCulture;
            }
        }

        if (fallback.Count > 0)
        {
            // The in-memory source is added last, so its keys override the same keys from earlier
            // sources while the valid entries keep their values.
            config.AddInMemoryCollection(fallback);
        }

        // Returning the same manager lets the call be chained.
        return config;
    }
}
