/*
 * Runs a WPF Application, supplied by the container as registered through RegisterWpfApp, inside
 * the generic host's lifetime. StartAsync only subscribes to the lifetime's started and stopping
 * notifications. The started callback wires the shared dispatcher exception handler and enters the
 * WPF message loop. The stopping callback marshals a shutdown onto the dispatcher so that the loop
 * returns.
 */
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Base.Shared.UnhandledExceptions;
using HandleUnhandledException = WinWpf.Base.Shared.UnhandledExceptions.HandleUnhandledException;// 处理异常基类

namespace WinWpf.Shared.HostServices;

/// <summary>
/// 将Wpf应用程序作为“IHostedService”在后台运行。“IHost”通过依赖注入容器中的
/// 这里的TWpfApplication类型是通过扩展方法“RegisterWpfApp<TWpfApplication>”注册的。
/// </summary>
public class WpfHostedService : IHostedService
{
    private readonly System.Windows.Application _wpfApplication;
    private readonly IHostApplicationLifetime _hostApplicationLifetime;

    public WpfHostedService(System.Windows.Application wpfApplication, IHostApplicationLifetime hostApplicationLifetime)
    {
        this._wpfApplication = wpfApplication;
        this._hostApplicationLifetime = hostApplicationLifetime;
    }

    // 当启动之类的应用程序时，
    // _hostApplicationLifetime。ApplicationStarted触发
    // app.Run()
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Run blocks until shutdown, so it is deferred to ApplicationStarted instead of being
        // called here. This lets StartAsync return and the host finish starting.
        this._hostApplicationLifetime.ApplicationStarted.Register(this.OnStarted);
        this._hostApplicationLifetime.ApplicationStopping.Register(this.OnStopping);
        return Task.CompletedTask;
    }

    private void OnStarted()
    {
        this._wpfApplication.DispatcherUnhandledException +=
            new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(HandleUnhandledException.App_DispatcherUnhandledException);
        // Explicit shutdown keeps the loop alive after windows close; Run then ends only through a
        // Shutdown call such as the one in OnStopping.
        this._wpfApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        _ = this._wpfApplication.Run();
    }

    private void OnStopping()
    {
        // Shutdown ends Run, and the host then goes on with its own stop steps and exit code.
        this._wpfApplication.Dispatcher.Invoke(() => this._wpfApplication.Shutdown(Environment.ExitCode));
    }

    // 当停止应用程序
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
