/*
 * Process entry point that picks installer mode or UI mode from the first argument. Installer
 * switches go to CustomAction, and no host is built in that case. In UI mode a single-instance
 * check runs first. A second copy only asks the running one, over a named pipe, to open its main
 * view, and then returns. The first copy builds a generic host with Serilog, JSON localization, a
 * shared HttpClient, two scheduled jobs and the WPF hosted service. It then points Ioc.Default at
 * that container and runs until shutdown.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Furion;
using Furion.Localization;
using Furion.Schedule;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.UnhandledExceptions;
using My.Extensions.Localization.Json;
using ObdaNo.Client.Setups;
using ObdaNo.Client.Views;
using ObdaNo.Domain.Shared.Jobs;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.ViewModels.Mains;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.HostServices;
using WinWpf.Shared.Views.Base;

namespace ObdaNo.Client;

public static class Program
{
    // The main entry point for the application.
    public static async Task Main(string[] args)
    {
        // For example, "/Install" maps to "CustomAction", and "/type=CustomAction" is stripped to
        // the same word, so both take this branch.
        if (GetRunType(args) == "CustomAction")
        {
            RunCustomAction(args);
        }
        else //Run as UI
        {
            await RunAsUi(args);
        }
    }

    /// <summary>
    /// 获取运行类型
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string GetRunType(string[] args)
    {
        // The four installer switches map to "CustomAction". Anything else returns the first
        // argument with every "/type=" removed case-insensitively, so "/TYPE=Ui" gives "Ui". Null
        // or empty args give null, which takes the UI branch in Main.
        if (args != null && args.Length >= 1)
        {
            switch (args[0])
            {
                case "/Install":
                case "/Commit":
                case "/Rollback":
                case "/Uninstall":
                    return "CustomAction";
                default:
                    break;
            }
        }

        return args?.FirstOrDefault()?.Replace("/type=", "", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 运行CustomAction功能
    /// </summary>
    private static void RunCustomAction(string[] args)
    {
        CustomAction.Run(args);
    }

    /// <summary>
    /// 以界面程序运行
    /// </summary>
    private static async Task RunAsUi(string[] args)
    {
        // Set before any window is created, including the splash shown next.
        DpiHelper.EnablePerMonitorV2DpiAwareness();

        LoadingView.ShowView();

        var isAltF4 = SingleAppHelper.CheckAppIsRun("obdaNo");
        if (!isAltF4)
        {
            // The callback ignores the message text and opens the main view for any message it
            // receives.
            SingleAppHelper.StartNamedPipeServer("obdaNo", msg =>
            {
                NotifyIconViewBase.Instance?.ViewModel.AS<NotifyIconViewModel>().OpenMainView();
            });
        }
        else
        {
            // Another instance already owns the pipe, so this copy hands over and returns without
            // building a host.
            await SingleAppHelper.SendMessageToNamedPipe("obdaNo", "OpenMainView");

            return;
        }

        var host = Host.CreateDefaultBuilder(args)
            .RegisteredUnhandledExceptionHandle() // 注册全局异常捕获
            .UseContentRoot(AppContext.BaseDirectory)
            .ConfigureLogging(loggingBuilder =>
            {
                loggingBuilder.ClearProviders()
                .AddSerilog(LoggerHelper.InitLogger(config =>
                {
                    config.MinimumLevel.Is(Serilog.Events.LogEventLevel.Information)
                        .MinimumLevel.Override("System.Logging.ScheduleService", Serilog.Events.LogEventLevel.Error)
                        .Filter.ByExcluding("StartsWith(SourceContext, 'Microsoft.Extensions.Hosting.Internal.ApplicationLifetime')");
                }));
            })
            .Inject((_, options) =>
            {
                options.AutoRegisterBackgroundService = false; // 禁用自动注册后台服务，改为手动控制
            })
            .ConfigureServices((services) =>
            {
                // 添加多语言服务注册（含 JSON）
                services.AddAppLocalization(settings =>
                {
                    services.AddJsonLocalization(options =>
                    {
                        options.ResourcesPath = settings.ResourcesPath;
                    });
                });
                // One HttpClient is shared by the whole app. 12000 seconds is 200 minutes, so long
                // requests are not cut short by the default 100-second timeout.
                services.AddSingleton(_ => new HttpClient(new HttpClientHandler())
                {
                    Timeout = TimeSpan.FromSeconds(12000)
                });
                services.AddSingleton<ISnackbarMessageQueue, SnackbarMessageQueue>();
                services.AddSchedule(options =>
                {
                    // GcJob runs every 300 seconds (5 minutes), and CountNowTimeJob runs once a
                    // second.
                    options.AddJob<GcJob>("GcJob", Triggers.PeriodSeconds(300));
                    options.AddJob<CountNowTimeJob>("CountNowTimeJob", Triggers.Secondly());
                });
                services.AddHostedService<WpfHostedService>();
            })
            .RegisterWpfApp<App>()
            .Build();

        // Set before RunAsync starts the hosted services, so App.OnStartup and any other code that
        // resolves through Ioc.Default uses this host's container.
        Ioc.Default.ConfigureServices(host.Services);

        await host.RunAsync();
    }
}
