/*
 * Extends the base card-info monitor with a reference to the shared room-status view model,
 * resolved as RoomStatusV4ViewModel. Loaded runs the base load first and then fills the reference;
 * Closed clears it before running the base close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Mains.RoomStatus;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;

namespace ObdaNo.Shared.ViewModels.Mains.CardInfoMonitors;

public partial class CardInfoMonitorV4ViewModel(
    SystemConfigService systemConfigService,
    SysPowerServices sysPowerServices,
    HttpClient httpClient,
    ClientVar clientVar,
    CardType cardTypes,
    ForbidCardTypes forbidCardTypes,
    ReaderService readerService,
    CheckRewriterService checkRewriterService,
    Months months,
    MonthWeeks monthWeeks,
    WeekDays weekDays,
    HubClient gitHubClient,
    ISnackbarMessageQueue snackbarMessageQueue)
    : CardInfoMonitorViewModel(systemConfigService, sysPowerServices, httpClient, clientVar, cardTypes, forbidCardTypes,
        readerService, checkRewriterService, months, monthWeeks, weekDays, gitHubClient, snackbarMessageQueue)
{
    /// <summary>
    /// Source-generated observable property that stays null until Loaded resolves an instance.
    /// </summary>
    [ObservableProperty] private RoomStatusV4ViewModel? _roomStatusV4ViewModel;

    public override async Task Loaded(object sender, EventArgs e)
    {
        await base.Loaded(sender, e);
        // The ??= keeps an existing reference across repeated loads; if Instance is null, the
        // property stays null.
        RoomStatusV4ViewModel ??= RoomStatusViewModel.Instance?.AS<RoomStatusV4ViewModel>();
    }

    public override Task Closed(object sender, EventArgs e)
    {
        // Clearing the reference here means the next Loaded resolves it again from Instance.
        RoomStatusV4ViewModel = null;
        return base.Closed(sender, e);
    }
}
