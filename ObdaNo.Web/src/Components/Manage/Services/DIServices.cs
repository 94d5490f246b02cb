/*
 * Registers the management app's services. Most are singletons. IServerInfoServices and
 * DownLoadClientService are transient, so each resolution gets a new instance.
 * ManagerHostedService runs as a hosted service. ManagerSessionService is also exposed as the
 * circuit handler.
 */
using Application;
using Application.Contracts;
using ObdaNo.Application.CommonServices;
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Web.Components.Manage.Models;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;

namespace ObdaNo.Web.Components.Manage.Services;

public static class DIServices
{
    public static IServiceCollection RegisterServices(this IServiceCollection service)
    {
        service.AddSingleton<ApplicationConfigService>();

        service.AddSingleton<AutoUpdatorServices>();

        service.AddTransient<IServerInfoServices, ServerInfoServices>();

        service.AddSingleton<MySqlService>();
        service.AddSingleton<FirewallService>();
        // Every consumer that resolves HttpClient shares this one instance, so its 12-hour Timeout
        // applies to every request sent through it.
        service.AddSingleton(service =>
        {
            var handler = new HttpClientHandler();
            return new HttpClient(handler) { Timeout = TimeSpan.FromHours(12) };
        });
        service.AddTransient<DownLoadClientService>();
        service.AddSingleton<CoreService>();
        service.AddSingleton<ManagerDashboardService>();
        service.AddSingleton<ManagerInitializationState>();

        service.AddSingleton<ManagerNotificationService>();
        service.AddSingleton<ManagerMigrationService>();
        service.AddSingleton<ManagerUpdateService>();
        service.AddHostedService<ManagerHostedService>();

        service.AddSingleton<ManagerSessionService>();
        // The factory forwards to the existing singleton, so Blazor's circuit events and code that
        // injects ManagerSessionService directly see the same object rather than two separate
        // instances.
        service.AddSingleton<CircuitHandler>(serviceProvider => serviceProvider.GetRequiredService<ManagerSessionService>());
        return service;
    }
}
