/*
 * Registers three services as transient, so each resolution gets a new instance, and SystemConfig
 * as one singleton shared by every consumer.
 */
using Furion;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Application;

[AppStartup(800)]
public sealed class Startup : AppStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
        services.AddTransient<LockSdkDllService>();
        services.AddTransient<PubFunsDllService>();
        services.AddTransient<ReaderService>();
        services.AddSingleton<Domain.Shared.SystemConfig>();
    }
}
