/*
 * Base for user-control view models that resolves the shared style service from the default IoC
 * container on first access and reuses it afterwards.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Shared.Services;
using System.Diagnostics.CodeAnalysis;

namespace ObdaNo.Shared.ViewModels.Base;

public abstract class UserControlViewModelBase : WinWpf.Shared.ViewModels.Base.UserControlViewModelBase
{
    [AllowNull]
    [MaybeNull]

    SystemStyleService? _SystemStyleService;
    public SystemStyleService SystemStyleService
    {
        get
        {
            // Resolves at most once per instance and throws if the service is not registered.
            _SystemStyleService ??= Ioc.Default.GetRequiredService<SystemStyleService>();
            return _SystemStyleService;
        }
    }

    protected UserControlViewModelBase()
    {
    }

}
