/*
 * Main window view model variant whose constructor and overrides only pass through to
 * MainViewModel, so it behaves the same as its base.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Threading.Tasks;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Mains;
using Furion.Schedule;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.Mains;

public class MainV5ViewModel : MainViewModel
{
    /// <summary>
    /// The gitHubClient parameter becomes the base's hubClient; the other services keep their
    /// names.
    /// </summary>
    public MainV5ViewModel(SystemConfigService systemConfigService
        , NotifyIconView notifyIconView
        , ClientVar clientVar
        , HubClient gitHubClient
        , Mf0SimDllService mf0SimDllService
        , ISnackbarMessageQueue snackbarMessageQueue
        , ISchedulerFactory schedulerFactory) 
        : base(systemConfigService
              , notifyIconView
              , clientVar
              , gitHubClient
              , mf0SimDllService
              , snackbarMessageQueue
              , schedulerFactory)
    {
    }

    /// <summary>
    /// Awaits base startup with nothing added after it.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await base.Loaded(sender, e);
    }

    /// <summary>
    /// Close awaits the base, which first disposes the hub client.
    /// </summary>
    public override async Task Closed(object sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }

    /// <summary>
    /// Disposal is the base's: the border list is cleared and the tray icon disposed.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }
}
