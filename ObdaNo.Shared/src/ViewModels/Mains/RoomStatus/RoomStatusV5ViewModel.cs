/*
 * Room status view model variant that passes all its services to the base class. It overrides load
 * and close only to await the base versions, so it behaves like the base room status view. Unlike
 * the V4 variant, it does not link itself to a card info monitor.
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

public class RoomStatusV5ViewModel(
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

    /// <summary>
    /// Awaits the base load, so any exception from it reaches the caller.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        await base.Loaded(sender, e);
    }

    public override async Task Closed(object? sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }
}
