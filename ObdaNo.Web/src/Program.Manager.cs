using ObdaNo.Web.Components.Manage;
using ObdaNo.Web.Components.Manage.Services;
using ObdaNo.Web.Components.Manage.Shared;
using ObdaNo.Web.Services;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Serilog;

namespace ObdaNo.Web;

public static partial class Program
{
    /// <summary>
    /// 管理端模式：本机 /manage 管理页面（默认 http://127.0.0.1:53366）
    /// </summary>
    /// <param name="args"></param>
    private static void RunAsManager(string[] args)
    {
        // 管理端单实例，ManagerSessionService 在退出或重启前释放
        if (SingleAppHelper.CheckAppIsRun("ObdaNo.Web.UI"))
        {
            return;
        }

        // 构建管理端地址配置
        AppSettingsXService.BuildManager();

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
            WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot"),
        });

        // 添加日志框架
        builder.Logging.ClearProviders().AddSerilog(LoggerHelper.InitLogger(config =>
        {
            config.MinimumLevel.Is(Serilog.Events.LogEventLevel.Information)
                .MinimumLevel.Override("Microsoft.AspNetCore", Serilog.Events.LogEventLevel.Error);
        }));

        builder.Services.AddRazorComponents()
            .AddInteractiveServerComponents();

        // 添加组件库Masa.Blazor
        builder.Services.AddMasaBlazor(options =>
        {
            options.ConfigureSsr(ssr =>
            {
                ssr.Left = 256d;
                ssr.Top = 64d;
            });
        }, ServiceLifetime.Scoped);

        // 管理端服务
        builder.Services.RegisterServices();

        builder.WebHost.UseUrls(AppSettingsX.Instance.Manager.Url);

        var webApplication = builder.Build();

        // 交给 Furion 的 App（检查更新读取 App.Configuration["UpdateServer"]）
        webApplication.UseInject();

        // 设置管理端语言（L.Text 之前）
        webApplication.InitializeManagerLanguage();

        // 只放行 /manage 及静态资源
        webApplication.Use(ManageHelper.FilterManagerRequestAsync);

        webApplication.UseExceptionHandler("/manage/error", createScopeForErrors: true);
        webApplication.UseStatusCodePagesWithReExecute("/manage/not-found");

        // 反伪造
        webApplication.UseAntiforgery();

        // 静态文件
        webApplication.UseStaticFiles();

        webApplication.MapRazorComponents<ManageApp>()
            .AddInteractiveServerRenderMode();

        // 启动后打开浏览器
        webApplication.Lifetime.ApplicationStarted.Register(() => AppSettingsX.Instance.Manager.OpenManagerBrowser());

        webApplication.Run();
    }
}
