/*
 * A main window view model variant with no logic of its own. Loaded, Closed and Dispose each defer
 * entirely to MainViewModel, so any change to startup or shutdown belongs in the base class.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Mains;
using Furion.Localization;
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

public class MainV2ViewModel : MainViewModel
{
    /// <summary>
    /// Constructor arguments map one to one onto the base constructor, with gitHubClient filling
    /// the base's hubClient slot.
    /// </summary>
    public MainV2ViewModel(SystemConfigService systemConfigService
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

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await base.Loaded(sender, e);
    }

    /// <summary>
    /// Closing awaits the base, which disposes the hub connection.
    /// </summary>
    public override async Task Closed(object sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }

    /// <summary>
    /// Dispose releases whatever the base holds: the highlighted border list and the tray icon.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }
}
