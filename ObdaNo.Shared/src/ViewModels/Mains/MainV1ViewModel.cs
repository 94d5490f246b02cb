/*
 * Main window view model variant that adds no behaviour of its own. Every member forwards to
 * MainViewModel, so startup, close and cleanup follow the base class exactly.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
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
using System.Threading.Tasks;
using System.Windows;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.Mains;

public class MainV1ViewModel : MainViewModel
{
    /// <summary>
    /// The seven services are passed through unchanged and in order. The gitHubClient argument
    /// becomes the base class's hubClient, which is disposed when the window closes.
    /// </summary>
    public MainV1ViewModel(SystemConfigService systemConfigService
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
    /// Awaits the base startup sequence and adds nothing after it.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await base.Loaded(sender, e);
    }

    public override async Task Closed(object sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}
