/*
 * Registers the shared services with Furion's dependency container, each as a singleton so one
 * instance is shared app-wide; 800 is the order value Furion uses to sequence startup classes.
 */
using Domain.Shared.Services;
using Furion;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared;

[AppStartup(800)]
public sealed class Startup : AppStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
        services.AddSingleton<LockSdkDllService>();
        services.AddSingleton<PubFunsDllService>();
        services.AddSingleton<Mf0SimDllService>();
        services.AddSingleton<ReaderService>();
        // The RoomInfo view models take the room/lock number rules as ISharedService.
        services.AddSingleton<ISharedService, SharedService>();
    }
}
