/*
 * Room status view model variant that keeps the base class's services and lifecycle and adds one
 * step. After the base load finishes, it hands itself to the current card info monitor, cast to
 * its V4 type, so that monitor holds a reference to this room view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Mains.CardInfoMonitors;
using Furion;
using Infrastructure.Shared.Extensions;
using MaterialDesignThemes.Wpf;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Application.Contracts.Dtos;
using Furion.UnifyResult;
using System.Net.Http.Json;
using System.Text.Json;
using ObdaNo.Shared.ViewModels.Base;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public class RoomStatusV4ViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    SystemConfigService systemConfigService,
    UserConfigService userConfigService,
    CalcPriceType calcPriceType,
    BillRoomStatus billRoomStatus,
    RoomRemark roomRemark,
    HubClient hubClient,
    ISnackbarMessageQueue snackbarMessageQueue)
    : RoomStatusViewModel(httpClient, sysPowerServices, systemConfigService, userConfigService, calcPriceType,
        billRoomStatus, roomRemark, hubClient, snackbarMessageQueue)
{

    public override async Task Loaded(object sender, EventArgs e)
    {
        await base.Loaded(sender, e);

        // Nothing is linked when no monitor instance exists at load time. The link is made only
        // here, on load.
        if (CardInfoMonitorViewModel.Instance is { } cardInfoMonitorViewModel)
        {
            cardInfoMonitorViewModel.AS<CardInfoMonitorV4ViewModel>().RoomStatusV4ViewModel = this;
        }
    }

    /// <summary>
    /// Closing adds nothing beyond the base class.
    /// </summary>
    public override Task Closed(object sender, EventArgs e)
    {
        return base.Closed(sender, e);
    }
}
