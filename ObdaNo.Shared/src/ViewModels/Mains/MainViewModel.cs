/*
 * Drives the main window's lifetime and keeps a shared highlight among WPF borders. On load it
 * fits the minimum size to the work area, fetches the system config, makes closing hide the window
 * behind the tray icon, sets up the SIM interface and schedules a periodic log upload. Close
 * disposes the hub client, and Dispose releases the tray icon and the border list. The highlight
 * methods share one static list across all callers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Mains;
using Furion.Localization;
using Furion.Schedule;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.Mains;

public partial class MainViewModel(SystemConfigService systemConfigService
    , NotifyIconView notifyIconView
    , ClientVar clientVar
    , HubClient hubClient
    , Mf0SimDllService mf0SimDllService
    , ISnackbarMessageQueue snackbarMessageQueue
    , ISchedulerFactory schedulerFactory) : ViewModelBase
{
    private readonly SystemConfigService systemConfigService = systemConfigService;
    private readonly NotifyIconView notifyIconView = notifyIconView;
    private readonly ClientVar clientVar = clientVar;
    private readonly HubClient hubClient = hubClient;
    private readonly Mf0SimDllService mf0SimDllService = mf0SimDllService;
    private readonly ISchedulerFactory schedulerFactory = schedulerFactory;

    public ISnackbarMessageQueue SnackbarMessageQueue { get; } = snackbarMessageQueue;

    [ObservableProperty]
    public partial SystemConfig? SystemConfig { get; set; }

    /// <summary>
    /// Only lowers the minimum size, never raises it, so the window still fits a smaller work area;
    /// for example, a MinHeight of 900 on an 860-pixel-high work area becomes 860.
    /// </summary>
    public void SetMinWidthMinHeight()
    {
        if (SystemParameters.WorkArea.Width < View.MinWidth)
        {
            View.MinWidth = SystemParameters.WorkArea.Width;
        }

        if (SystemParameters.WorkArea.Height < View.MinHeight)
        {
            View.MinHeight = SystemParameters.WorkArea.Height;
        }
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await base.Loaded(sender, e);

        SetMinWidthMinHeight();

        SystemConfig = await systemConfigService.GetConfigAsync();

        // Closing now hides the window instead of ending the app; NotifyIconViewModel's
        // OpenMainView shows it again.
        View.CloseType = CloseType.Hide;
        View.CanCloseByEsc = false;
        notifyIconView.InitializeComponent(View);

        Result<bool> result = await mf0SimDllService.SIM_ConfigInterface(1);
        clientVar.HandSimConnected = result.Data;

        // Period takes milliseconds, so 30 * 1000 runs the upload every 30 seconds.
        schedulerFactory.AddJob<UploadLogJob>("UploadLogJob", TriggerBuilder.Period(30 * 1000).SetTriggerId("UploadLogJob.Trigger.1"));
    }

    public override async Task Closed(object sender, EventArgs e)
    {
        await hubClient.DisposeAsync();

        await base.Closed(sender, e);
    }

    public override void Dispose()
    {
        DisposeBorders();

        notifyIconView.Dispose();

        base.Dispose();
    }

    #region Highlight Border
    /// <summary>
    /// Static, so it spans all MainViewModel instances and keeps every border ever highlighted
    /// until DisposeBorders runs.
    /// </summary>
    private static List<Border>? Borders { get; set; }

    private static void DisposeBorders()
    {
        Borders?.Clear();
        Borders = null;
    }

    public static void HighlightBorder(Border border)
    {
        // Highlight is detected by reference to Brushes.Blue; a border already using that brush
        // makes the call a no-op.
        if (border == null || border.BorderBrush == Brushes.Blue)
        {
            return;
        }

        Borders ??= [];
        if (Borders.All(b => b != border))
        {
            Borders.Add(border);
        }

        // Example: with A blue and B tracked, highlighting B turns B blue and A transparent.
        foreach (Border b in Borders)
        {
            if (b == border)
            {
                b.BorderBrush = Brushes.Blue;
            }
            else
            {
                b.BorderBrush = Brushes.Transparent;
            }
        }
    }

    public static void HighlightBorder(List<Border> borders)
    {
        // A list containing a null entry never counts as all blue, because its BorderBrush check
        // yields null.
        if (borders.Count == 0 || borders.All(b => b?.BorderBrush == Brushes.Blue))
        {
            return;
        }

        Borders ??= [];
        foreach (Border border in borders)
        {
            if (border != null && Borders.All(b => b != border))
            {
                Borders.Add(border);
            }
        }

        // Unlike the single-border overload, every listed border turns blue at once, while tracked
        // borders not in the list go transparent.
        foreach (Border b in Borders)
        {
            if (borders.Contains(b))
            {
                b.BorderBrush = Brushes.Blue;
            }
            else
            {
                b.BorderBrush = Brushes.Transparent;
            }
        }
    }
    #endregion
}
