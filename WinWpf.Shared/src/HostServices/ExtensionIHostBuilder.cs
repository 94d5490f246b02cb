/*
 * Registers a WPF Application subclass as the host's Application singleton so that a hosted
 * service can receive and run it. Before that, it moves the calling thread into STA apartment
 * state, because WPF requires STA.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Windows;

namespace WinWpf.Shared.HostServices;

/// <summary>
/// 在依赖注入容器中注册给定的TWpfApplication类型，通过“WpfHostedService”在后台运行WPF应用程序。
/// </summary>
public static class ExtensionIHostBuilder
{
    /// <summary>
    /// 在依赖注入容器中注册给定的TWpfApplication类型。
    /// </summary>
    /// <typeparam name="TWpfApplication"></typeparam>
    /// <param name="hostBuilder"></param>
    public static IHostBuilder RegisterWpfApp<TWpfApplication>(this IHostBuilder hostBuilder)
        where TWpfApplication : System.Windows.Application
    {
        // 当用当前的 EXE 连接时，WPF 有时会报告 STA 线程问题
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            Thread.CurrentThread.SetApartmentState(ApartmentState.Unknown);
            Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
        }
        hostBuilder.ConfigureServices(services =>
        {
            // The subclass is registered under the base Application type, so WpfHostedService,
            // which asks for Application, receives this instance. As a singleton there is one
            // instance per container.
            services.AddSingleton<System.Windows.Application, TWpfApplication>();
        });
        return hostBuilder;
    }
}
