/*
 * Runs the express check-in panel: the operator types a room, picks a pricing mode and stay
 * length, places a blank card on the writer, and CheckIn validates everything, writes the guest
 * card and registers the issue with the server. Property-change handlers chain together, so
 * changing the check-in time, stay length or pricing mode recomputes the planned checkout, and a
 * manual checkout date recomputes the day count. Loaded must run first: it loads lookup lists,
 * selects a pricing mode (which seeds the stay fields), and subscribes to the clock job, messenger
 * and hub. Closed undoes those subscriptions. _clientVar.IsMakingCard is raised while a card is
 * being written.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Dtos.Customers;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.Mains.ExpressCheckIns;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using Serilog;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Input;
using Domain.Shared;
using ObdaNo.Shared.ViewModels.Common;
using Microsoft.AspNetCore.SignalR.Client;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Views.Base;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ObdaNo.Shared.ViewModels.Mains.ExpressCheckIns;

public partial class ExpressCheckInViewModel : UserControlViewModelBase
{
    private readonly SystemConfigService _systemConfigService;
    private readonly SysPowerServices _sysPowerServices;
    private readonly HttpClient _httpClient;
    private readonly ClientVar _clientVar;
    private readonly CalcPriceType _calcPriceType;
    private readonly CountNowTimeJob _countNowTimeJob;
    private readonly MakeGuestCardService _makeGuestCardService;

    private readonly ReaderService _readerService;

    private readonly CheckRewriterService _checkRewriterService;
    private readonly ISnackbarMessageQueue _snackbarMessageQueue;

    private readonly HubClient _hubClient;

    public ExpressCheckInViewModel(SystemConfigService systemConfigService, SysPowerServices sysPowerServices,
        HttpClient httpClient, ClientVar clientVar, CalcPriceType calcPriceType, CountNowTimeJob countNowTimeJob,
        MakeGuestCardService makeGuestCardService, ReaderService readerService, CheckRewriterService checkRewriterService, ISnackbarMessageQueue snackbarMessageQueue, HubClient hubClient)
    {
        _systemConfigService = systemConfigService;
        _sysPowerServices = sysPowerServices;
        _httpClient = httpClient;
        _clientVar = clientVar;
        _calcPriceType = calcPriceType;
        _countNowTimeJob = countNowTimeJob;
        _makeGuestCardService = makeGuestCardService;
        _readerService = readerService;
        _checkRewriterService = checkRewriterService;
        _snackbarMessageQueue = snackbarMessageQueue;
        _hubClient = hubClient;
    }

    /// <summary>
    /// Set in Loaded and cleared in Closed, so it is non-null only while a panel is open; the last
    /// panel loaded wins.
    /// </summary>
    public static ExpressCheckInViewModel Instance { get; private set; }

    [ObservableProperty] private bool _isPlanOrderIsEnabled = true;

    [ObservableProperty] private bool _isPlanOrderIsChecked;

    /// <summary>
    /// Defaults to tomorrow at one minute after the default checkout time. When the typed room is
    /// found with StatusCode 1 and a checkout date, it returns one minute after that checkout
    /// instead, so a checkout at 12:00 gives a plan check-in at 12:01 that day. Lookup errors are
    /// shown and the default is returned.
    /// </summary>
    public async Task<(DateTime planInDate, TimeOnly planInTime)> GetPlanCheckInDateTime()
    {
        var planInDate = DateTime.Now.Date.AddDays(1);
        var planInTime = SystemConfig.System_DefOutTime!.Value.AddMinutes(1);
        if (RoomName.IsNullOrWhiteSpace()) return (planInDate, planInTime);

        var roomInfoRo = await _httpClient.PostAsync<RoomInfo>($"/Api/RoomInfo/ReadByRoomName/{RoomName}");
        if (!roomInfoRo.Succeeded)
        {
            await View.ShowError(roomInfoRo.Errors);
            return (planInDate, planInTime);
        }

        if (roomInfoRo.Data == null || roomInfoRo.Data.StatusCode is 0 or 2 or 3 ||
            roomInfoRo.Data.CheckOutDate == null) return (planInDate, planInTime);

        if (roomInfoRo.Data.StatusCode == 1)
        {
            planInDate = roomInfoRo.Data.CheckOutDate.Value.AddMinutes(1).Date;
            planInTime = roomInfoRo.Data.CheckOutDate.Value.AddMinutes(1).Time();
        }

        return (planInDate, planInTime);
    }


    /// <summary>
    /// Names issued from this panel are added here after each successful check-in, so retyping a
    /// known name can refill its ID fields.
    /// </summary>
    [ObservableProperty] private ObservableCollection<Customer> _customers = [];

    [ObservableProperty] private string? _guestName;

    partial void OnGuestNameChanged(string? oldValue, string? newValue)
    {
        // Only an exact name match counts. If the customer's ID type is not in PaperTypes,
        // SelectedPaperType becomes null.
        var customer = Customers.FirstOrDefault(c => c.Name == GuestName);
        if (customer == null) return;
        IDCode = customer.IDCode;
        SelectedPaperType = PaperTypes.FirstOrDefault(p => p.TypeCode == customer.IDTypeCode);
    }
    

    [ObservableProperty] private ObservableCollection<PaperType> _paperTypes = [];
    [ObservableProperty] private PaperType? _selectedPaperType;
    [ObservableProperty] private string? _IDCode;
    [ObservableProperty] private ObservableCollection<SysType> _calcPriceTypes = [];
    [ObservableProperty] private SysType? _selectedCalcPriceType;

    /// <summary>
    /// The start bound is compared with checkTime, or the current time when it is omitted. The end
    /// bound is always compared with the current time.
    /// </summary>
    public bool IsNoonNight(TimeOnly? checkTime = null)
    {
        return SystemConfig.System_NoonNightRoomStart <= (checkTime ?? DateTime.Now.Time()) &&
               DateTime.Now.Time() <= SystemConfig.System_NoonNightRoomEnd;
    }

    [ObservableProperty] private string? _roomName;

    public RoomInfo? RoomInfo { get; set; }

    /// <summary>
    /// Loaded once on first access and cached in _systemConfig; later reads reuse that same object.
    /// </summary>
    public SystemConfig SystemConfig => _systemConfig ??= _systemConfigService.GetConfig();


    /// <summary>
    /// Defaults to the normal check-in function. Pass showError false for a silent probe, such as
    /// the consume-feature check.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        var resultDto = await _sysPowerServices.GetPower(funcID ?? (int)PowerFuncID.NormalCheckIn);
        if (resultDto.Succeeded)
            return true;
        if (showError) await View.ShowError(resultDto.Errors);
        return false;
    }

    private async Task<bool> HasBuildingPower(string buildingCode)
    {
        var resultDto = await _sysPowerServices.GetBuildingPower(buildingCode);
        if (resultDto.Succeeded)
            return true;
        await View.ShowError(resultDto.Errors);
        return false;
    }

    /// <summary>
    /// The order matters: paper types and areas must be loaded before rooms and customers are
    /// matched against them. Selecting a pricing mode in GetCalcPriceTypes fires
    /// OnSelectedCalcPriceTypeChanged, which seeds StayTime and the planned checkout.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        Instance = this;

        // Lacking the check-in power only disables the button; CheckIn checks the power again
        // itself.
        if (!await HasPower()) CheckInIsEnabled = false;

        await GetPaperTypes();

        await GetAreaInfos();

        GetCalcPriceTypes();

        // The consume option is offered only when the client has it on and the operator holds the
        // power. It starts checked whenever it is enabled.
        if (_clientVar.EnableConsume.GetValueOrDefault())
        {
            var b = await HasPower(false, (int)PowerFuncID.UseConsume);
            ConsumeOrderIsEnabled = b;
            ConsumeOrderIsChecked = ConsumeOrderIsEnabled;
        }
        else
        {
            ConsumeOrderIsEnabled = false;
            ConsumeOrderIsChecked = false;
        }

        IsPlanOrderIsEnabled = true;

        UseArea = SystemConfig.System_UseArea.GetValueOrDefault();
        // Floor selection depends on both the elevator setting and this client's reader type.
        FloorListIsEnabled = SystemConfig.System_UseElevator.GetValueOrDefault() &&
                             _clientVar.ReaderType == ReaderType.SoNetWeb;


        ModifyInDateTimeIsEnabled = SystemConfig.System_EnableUserModifyCheckInTime!.Value;

        // The clock job keeps InDate and InTime current until the operator chooses to edit them;
        // see NowAction.
        _countNowTimeJob.NowAction += NowAction;

        if (View.IsNotNull())
        {
            // The view is the recipient, and WeakReferenceMessenger holds it weakly, so the
            // registrations do not keep the view alive.
            WeakReferenceMessenger.Default.Register<ReaderChangeMessage>(View, HandleReaderChange);
            WeakReferenceMessenger.Default.Register<SystemConfigChangeMessage>(View, HandleSystemConfigChange);
        }

        RegisterHubHandler();
    }

    /// <summary>
    /// Each tick writes InDate and InTime. Through OnInDateChanged and OnInTimeChanged this also
    /// recomputes the planned checkout, unless it is being edited by hand.
    /// </summary>
    private void NowAction(DateTime now)
    {
        if (!ModifyInDateTimeIsChecked)
        {
            InDate = now.Date;
            InTime = now.Time();
        }
    }

    public override Task Closed(object sender, EventArgs e)
    {
        Instance = null;
        _countNowTimeJob.NowAction -= NowAction;
        // HubConnection.Remove drops every handler registered under this method name on the shared
        // connection, not only this panel's.
        _hubClient.Connection?.Remove("OnEntityChanged");
        return base.Closed(sender, e);
    }

    private void RegisterHubHandler()
    {
        var c = _hubClient.Connection;
        if (c == null) return;
        c.On<string>("OnEntityChanged", OnEntityChanged);
    }

    /// <summary>
    /// Only AreaInfo changes are handled; other entity names are ignored.
    /// </summary>
    private async Task OnEntityChanged(string entityName)
    {
        switch (entityName)
        {
            case nameof(AreaInfo):
                // InvokeAsync returns an operation wrapping the Task from GetAreaInfos. The first
                // await reaches that Task on the UI thread and the second waits for the reload to
                // finish.
                await await View.Dispatcher.InvokeAsync(GetAreaInfos);
                break;
        }
    }


    private async Task GetAreaInfos()
    {
        // The selection is kept so it can be restored by AreaCode after the list is rebuilt. If
        // the area no longer exists, the selection becomes null.
        var temp = SelectedAreaInfo;
        var areaInfoRo = await _httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!areaInfoRo.Succeeded)
        {
            await View.ShowError(areaInfoRo.Errors);
            return;
        }

        // A blank entry with AreaCode -1 always comes first, so the area list is never empty after
        // a successful load.
        AreaInfos.ClearAll().AddItem(new AreaInfo { AreaCode = -1, AreaName = "" }).AddRange(areaInfoRo.Data!.ToArray());

        if (temp != null) SelectedAreaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == temp.AreaCode);
    }

    private async Task GetPaperTypes()
    {
        var pagerTypeRo = await _httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!pagerTypeRo.Succeeded)
        {
            await View.ShowError(pagerTypeRo.Errors);
            return;
        }

        PaperTypes.ClearAll().AddRange(pagerTypeRo.Data!.ToArray());

        SelectedPaperType = PaperTypes.FirstOrDefault();
    }

    /// <summary>
    /// During the noon-night window the last pricing mode is preselected, otherwise the first. The
    /// assignment fires OnSelectedCalcPriceTypeChanged.
    /// </summary>
    private void GetCalcPriceTypes()
    {
        CalcPriceTypes.ClearAll().AddRange(_calcPriceType.Items.ToArray());
        if (IsNoonNight())
            SelectedCalcPriceType = CalcPriceTypes.LastOrDefault();
        else
            SelectedCalcPriceType = CalcPriceTypes.FirstOrDefault();
    }


    /// <summary>
    /// This is async void, so any exception that is not caught here would escape to the dispatcher.
    /// Every failure just turns the consume option off.
    /// </summary>
    private async void HandleReaderChange(object recipient, ReaderChangeMessage message)
    {
        try
        {
            await _checkRewriterService.GetReaderEnableModule();
            // On the enabled path ConsumeOrderIsChecked is left as it was; only the disabled path
            // clears it.
            if (_clientVar.EnableConsume.GetValueOrDefault())
                ConsumeOrderIsEnabled = await HasPower(false, (int)PowerFuncID.UseConsume);
            else
            {
                ConsumeOrderIsEnabled = false;
                ConsumeOrderIsChecked = false;
            }
        }
        catch (Exception)
        {
            ConsumeOrderIsEnabled = false;
            ConsumeOrderIsChecked = false;
        }
    }

    /// <summary>
    /// Each feature that gets switched off also has its value cleared, so stale area, floor or
    /// manual-time choices are not carried into the next check-in.
    /// </summary>
    private void HandleSystemConfigChange(object recipient, SystemConfigChangeMessage message)
    {
        UseArea = SystemConfig.System_UseArea.GetValueOrDefault();
        if (!UseArea)
            SelectedAreaInfo = null;

        FloorListIsEnabled = SystemConfig.System_UseElevator.GetValueOrDefault() &&
                             _clientVar.ReaderType == ReaderType.SoNetWeb;
        if (!FloorListIsEnabled)
            FloorList = "";

        ModifyInDateTimeIsEnabled = SystemConfig.System_EnableUserModifyCheckInTime!.Value;
        if (!ModifyInDateTimeIsEnabled && ModifyInDateTimeIsChecked)
            ModifyInDateTimeIsChecked = false;
    }

    [RelayCommand]
    public async Task RoomName_OnKeyDown(KeyEventArgs e)
    {
        try
        {
            // Enter loads the room, then asks an open room-status panel, if any, to highlight the
            // same room.
            if (e.Key == Key.Enter)
            {
                await GetRoomInfo(RoomName!);

                ObdaNo.Shared.ViewModels.Mains.RoomStatus.RoomStatusViewModel.Instance?.SelectRoomStatus(RoomName!);
            }
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Skips the request when the name is blank or matches the room already loaded, so pressing
    /// Enter again on the same room does nothing.
    /// </summary>
    public async Task GetRoomInfo(string roomName, [CallerMemberName] string? caller = null)
    {
        if (roomName.IsNullOrWhiteSpace() || roomName == RoomInfo?.RoomName)
            return;
        var roomInfoRo = await _httpClient.PostAsync<RoomInfo>($"/Api/RoomInfo/ReadByRoomName/{roomName}");
        if (!roomInfoRo.Succeeded)
        {
            await View.ShowError(roomInfoRo.Errors);
            return;
        }

        RoomInfo = roomInfoRo.Data;
        if (RoomInfo == null)
        {
            // An unknown room clears the name and area, leaving RoomInfo null. CheckIn then
            // refuses until a valid room is entered.
            RoomName = "";
            SelectedAreaInfo = null;
            _snackbarMessageQueue.Enqueue(L.Text["未找到房间信息"], true);
            return;
        }

        // Takes the server's spelling of the room name. The area comes from the room's Area4 field
        // only when areas are in use.
        RoomName = RoomInfo.RoomName!;

        if (UseArea)
            SelectedAreaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == RoomInfo.Area4);

        Remark = RoomInfo.Remark!.TranslateL()!;
    }


    #region 使用区域

    [ObservableProperty] private bool _useArea = true;
    [ObservableProperty] private ObservableCollection<AreaInfo> _areaInfos = [];
    [ObservableProperty] private AreaInfo? _selectedAreaInfo;

    #endregion 使用区域

    #region 楼层

    [ObservableProperty] private bool _floorListIsEnabled = true;
    [ObservableProperty] private string? _floorList;
    public List<BuildingLayer> SelectedLayers { get; set; } = [];

    /// <summary>
    /// The dialog may return no selection and allows at most four layers, preselected from the
    /// previous choice and the room's building. Layer codes are joined with dots, so layers 3 and 5
    /// give "3.5".
    /// </summary>
    [RelayCommand]
    public void SelectFloorList()
    {
        var win = Ioc.Default.GetRequiredService<LayersSelectorView>();
        var vm = win.ViewModel.AS<LayersSelectorViewModel>();
        vm!.MustSelect = false;
        vm.MaxSelect = 4;
        vm.DefaultSelectedLayers = SelectedLayers;
        vm.DefaultSelectedBuildingCode = RoomInfo?.BuildingCode;
        if (win.ShowDialog((Window)View.ParentView) == true)
        {
            SelectedLayers.ClearAll()
                .AddRange(vm.SelectedLayers.ToArray());
            FloorList = SelectedLayers.Select(l => l.LayerCode).StringJoin(".");
        }
    }

    #endregion 楼层

    #region 指定入住日期

    [ObservableProperty] private bool _modifyInDateTimeIsEnabled;

    [ObservableProperty] private bool _modifyInDateTimeIsChecked;


    /// <summary>
    /// 入住时间
    /// </summary>
    [ObservableProperty]
    private DateTime _inDate = DateTime.Now.Date;

    [ObservableProperty] private TimeOnly _inTime = DateTime.Now.Time();

    [ObservableProperty] private bool _stayTimeIsEnabled = true;

    [ObservableProperty] private string? _stayTimeUnit = "Loading";

    [ObservableProperty] private int _stayTimeMax;

    [ObservableProperty] private int _stayTime;

    /// <summary>
    /// A manual planned checkout wins over recalculation when the check-in date or time changes.
    /// </summary>
    partial void OnInDateChanged(DateTime oldValue, DateTime newValue)
    {
        if (ModifyPlanOutDateTimeIsChecked) return; //等于true就不自动计算

        CalcPlanOutDateTime();
    }

    partial void OnInTimeChanged(TimeOnly oldValue, TimeOnly newValue)
    {
        if (ModifyPlanOutDateTimeIsChecked) return; //等于true就不自动计算

        CalcPlanOutDateTime();
    }

    /// <summary>
    /// Unlike the date and time handlers, this always recalculates, even when the planned checkout
    /// has been edited by hand.
    /// </summary>
    partial void OnStayTimeChanged(int oldValue, int newValue)
    {
        CalcPlanOutDateTime();
    }

    /// <summary>
    /// DayRoom: with separator 06:00, a 03:00 check-in and StayTime 2 leaves on InDate+1, and a
    /// 14:00 check-in leaves on InDate+2, both at the default checkout time. RentByHour adds whole
    /// hours, so 22:00 plus 3 ends at 01:00 the next day. NoonNight ignores StayTime and leaves on
    /// InDate at the noon-night checkout time. A null pricing mode leaves the planned checkout
    /// unchanged.
    /// </summary>
    private void CalcPlanOutDateTime()
    {
        if (SelectedCalcPriceType == null) return;
        switch (SelectedCalcPriceType.TypeCode)
        {
            //固定时间退房的数据计算
            case (int)CalcPriceTypeValue.DayRoom:
                if (InTime < SystemConfig.System_IDDateSepTime.GetValueOrDefault())
                    PlanOutDate = InDate.AddDays(StayTime - 1);
                else
                    PlanOutDate = InDate.AddDays(StayTime);

                PlanOutTime = SystemConfig.System_DefOutTime!.Value;
                break;
            case (int)CalcPriceTypeValue.RentByHour:
                var t = InDate.Add(InTime).AddHours(StayTime);
                PlanOutDate = t.Date;
                PlanOutTime = t.Time();
                break;
            case (int)CalcPriceTypeValue.NoonNight:
                PlanOutDate = InDate;
                PlanOutTime = SystemConfig.System_NoonNighCheckOut!.Value;
                break;
        }
    }

    #endregion 指定入住日期

    #region 指定预离日期

    [ObservableProperty] private bool _modifyPlanOutDateTimeIsEnabled = true;

    [ObservableProperty] private bool _modifyPlanOutDateTimeIsChecked;

    [ObservableProperty] private DateTime _planOutDate;
    [ObservableProperty] private TimeOnly _planOutTime;

    /// <summary>
    /// Only the date triggers this; changing PlanOutTime alone does not recompute the stay. Only
    /// DayRoom has a reverse calculation.
    /// </summary>
    partial void OnPlanOutDateChanged(DateTime oldValue, DateTime newValue)
    {
        if (ModifyPlanOutDateTimeIsChecked)
            CalcStayTime();
    }

    private void CalcStayTime()
    {
        if (SelectedCalcPriceType == null) return;
        switch (SelectedCalcPriceType.TypeCode)
        {
            //固定时间退房的数据计算
            case (int)CalcPriceTypeValue.DayRoom:
                // Only whole days count, so the time of day is ignored; a checkout date earlier
                // than check-in sets the stay to 1 day.
                // Check-ins before the day separator time count one day more, matching
                // CalcPlanOutDateTime.
                StayTime = PlanOutDate.Subtract(InDate).Days +
                           (InTime < SystemConfig.System_IDDateSepTime.GetValueOrDefault() ? 1 : 0);
                if (StayTime < 0)
                    StayTime = 1;
                break;
        }
    }

    #endregion 指定预离时间

    #region  同时做伴消单

    [ObservableProperty] private bool _consumeOrderIsEnabled = true;

    [ObservableProperty] private bool _consumeOrderIsChecked = true;

    #endregion 同时做伴消单

    #region 备注

    [ObservableProperty] private string? _remark;

    #endregion 备注


    private SystemConfig? _systemConfig;

    [ObservableProperty] private bool _checkInIsEnabled = true;

    /// <summary>
    /// The checks run in order: power, room, building power, time range, pricing limits, card
    /// presence and state, then live room state. Only after all of them pass is the card written
    /// and the issue posted. Any early return leaves the form intact for correction.
    /// </summary>
    [RelayCommand]
    public async Task CheckIn()
    {
        try
        {
            var b = await HasPower();
            if (!b) return;

            if (RoomInfo == null)
            {
                _snackbarMessageQueue.Enqueue(L.Text["房号不存在"], true);
                return;
            }

            var b1 = await HasBuildingPower(RoomInfo.BuildingCode);
            if (!b1) return;
            // Rejects a zero or negative span, and any start or end outside the fixed year bounds.
            if (InDate.Add(InTime) >= PlanOutDate.Add(PlanOutTime) ||
                InDate.Add(InTime) < new DateTime(2000, 01, 01) || InDate.Add(InTime) > new DateTime(2080, 01, 01) ||
                PlanOutDate.Add(PlanOutTime) < new DateTime(2000, 01, 01) ||
                PlanOutDate.Add(PlanOutTime) > new DateTime(2080, 01, 01))
            {
                _snackbarMessageQueue.Enqueue(L.Text["起始时间不能大于结束时间"], true);
                return;
            }

            if (SelectedCalcPriceType == null)
            {
                _snackbarMessageQueue.Enqueue(L.Text["请选择计价方式"], true);
                return;
            }

            switch (SelectedCalcPriceType.TypeCode)
            {
                case (int)CalcPriceTypeValue.DayRoom:
                    // Whole days between the two dates, ignoring times, must not exceed the
                    // configured maximum.
                    if (PlanOutDate.Subtract(InDate).Days > SystemConfig.System_MaxStayDay!.Value)
                    {
                        _snackbarMessageQueue.Enqueue(
                            L.Text["入住天数不能超{0}天", SystemConfig.System_MaxStayDay], true);
                        return;
                    }

                    break;
                case (int)CalcPriceTypeValue.RentByHour:
                    // Hourly stays are limited in minutes, so a maximum of 4 hours allows up to
                    // 240 minutes.
                    if (PlanOutDate.Add(PlanOutTime).Subtract(InDate.Add(InTime)).TotalMinutes >
                        SystemConfig.System_MaxStayHour!.Value * 60)
                    {
                        _snackbarMessageQueue.Enqueue(L.Text["钟点房时间超范围"], true);
                        return;
                    }

                    break;
                case (int)CalcPriceTypeValue.NoonNight:
                    if (!IsNoonNight(InTime))
                    {
                        _snackbarMessageQueue.Enqueue(L.Text["当前时间不在午夜房设置的时间范围内"], true);
                        return;
                    }

                    break;
            }


            if (_clientVar.CurrCardCode.IsNullOrEmpty())
            {
                _snackbarMessageQueue.Enqueue(L.Text["请放卡到发卡机上"], true);
                return;
            }

            // Cards with type code 0 are refused outright.
            if (_clientVar.CurrCardCode.IsNotNullOrEmpty() && _clientVar.CurrCardTypeCode == 0)
            {
                _snackbarMessageQueue.Enqueue(L.Text["系统不允许对授权卡操作"], true);
                return;
            }

            var cardStateRo = await _httpClient.PostAsync<CardInfoDto>($"/Api/CardState/GetCardInfoByCardCode/{_clientVar.CurrCardCode}");
            if (!cardStateRo.Succeeded)
            {
                await View.ShowError(cardStateRo.Errors);
                return;
            }

            var careInfo = cardStateRo.Data;

            // A card still in use for another room is refused only when it has type code 1,
            // auto-overwrite is off, and that room's checkout is still in the future.
            if (careInfo is { State: 1 })
            {
                if (_clientVar.CurrCardTypeCode == 1 &&
                    !SystemConfig.System_CanAutoOverwriteGuestCard.GetValueOrDefault() &&
                    DateTime.Now < careInfo.CheckOutDate)
                {
                    //经确认允许可以覆盖指定类型的卡
                    //身份卡   跟其它卡比较时间区分
                    //消费卡   可以覆盖，不用区分对方时间
                    _snackbarMessageQueue.Enqueue(
                        L.Text["当前卡已被{0}房使用", careInfo.RoomName ?? "N/A"], true);
                    return;
                }
            }

            // If no card record exists, an empty record is used so the issue request always
            // carries CurrentCardInfo.
            careInfo ??= new CardInfoDto { CardCode = _clientVar.CurrCardCode!, LastMakeCardAutoCode = 0, State = 0 };


            //检查房间状态
            var roomRo = await _httpClient.PostAsync<RoomInfo>($"/Api/RoomInfo/ReadByRoomName/{RoomInfo.RoomName}");
            if (!roomRo.Succeeded || roomRo.Data == null)
            {
                await View.ShowError(roomRo.Errors);
                return;
            }

            var roomInfo = roomRo.Data;


            // Both texts are trimmed to 50 characters before being sent.
            if (GuestName?.Length > 50)
                GuestName = GuestName.Substring(0, 50);
            if (IDCode?.Length > 50)
                IDCode = IDCode.Substring(0, 50);
            var billInfo = new BillInfo
            {
                BillState = (byte)(IsPlanOrderIsChecked ? 3 : 0),
                BillType = IsPlanOrderIsChecked ? 1 : 0,
                BillDate = GetIDDate(InDate.Add(InTime)),
                CheckInTypeCode = "Individual_Guest",
                GuestNo = GuestName,
                GuestName = GuestName,
                IDType = SelectedPaperType?.TypeCode,
                IDCode = IDCode
            };
            var billRoomDto = new BillRoomDto
            {
                BuildingCode = roomInfo.BuildingCode,
                LayerCode = roomInfo.LayerCode,
                RoomCode = roomInfo.RoomCode,
                SubRoomCode = roomInfo.SubRoomCode,
                RoomName = roomInfo.RoomName,
                LockNo = roomInfo.LockNo,
                RoomTypeId = roomInfo.RoomTypeId,
                Price = roomInfo.RoomPrice,
                MakeCardCount = SystemConfig.System_DefaultGuestCardCountOneRoom!.Value,
                Area1 = SelectedAreaInfo?.AreaCode,
                Area2 = null,
                ExtRooms = null,
                Remark = Remark.IsNullOrWhiteSpace() ? roomInfo.Remark!.TranslateL() : Remark,
                IsPlanOrder = IsPlanOrderIsChecked,
                CalcPriceType = SelectedCalcPriceType.TypeCode,
                FloorList = FloorList,
                InDate = InDate.Add(InTime),
                PlanOutDate = PlanOutDate.Add(PlanOutTime)
            };

            var checkOutWithoutCard = false;
            string keyType;

            // A plan order is refused if the room already has a plan check-in, or if its start is
            // before the current guest's checkout.
            if (billRoomDto.IsPlanOrder)
            {
                if (roomInfo.PlanCheckInDate.HasValue)
                {
                    _snackbarMessageQueue.Enqueue(L.Text["房间{0}已预订", roomInfo.RoomName], true);
                    return;
                }

                if (roomInfo.CheckOutDate.HasValue &&
                    billRoomDto.InDate < roomInfo.CheckOutDate)
                {
                    _snackbarMessageQueue.Enqueue(L.Text["房间{0}预订入住时间要大于在住客人的预离时间", roomInfo.RoomName], true);
                    return;
                }


                keyType = "N";
            }
            else
            {
                // A walk-in must leave before an existing plan check-in begins.
                if (roomInfo.PlanCheckInDate.HasValue &&
                    billRoomDto.PlanOutDate > roomInfo.PlanCheckInDate)
                {
                    _snackbarMessageQueue.Enqueue(
                        (L.Text["房间{0}预离时间要小于预订客人的入住时间", roomInfo.RoomName]), true);
                    return;
                }

                if (roomInfo.StatusCode == 0)
                    //轄段;0=OOO;1=正常;2=預訂中;3=客滿
                    keyType = "N";
                else if (roomInfo.StatusCode == 1)
                {
                    // With AbortOldGuestCard set, the new card is issued and CheckOutWithoutCard
                    // asks the server to end the previous card. Otherwise the operator may
                    // duplicate the current stay, reusing the last bill number.
                    if (SystemConfig.System_AbortOldGuestCard.GetValueOrDefault())
                    {
                        var result1 = await View.ShowConfirm(
                            L.Text["系统设置为一房一卡模式，你使用制作的新卡后将自动终止以前的卡。真的要继续吗?"]);
                        if (result1 != DialogResult.Yes)
                            return;
                        keyType = "N";
                        checkOutWithoutCard = true;
                    }
                    else
                    {
                        var result1 = await View.ShowConfirm(
                            L.Text["此房间已经有客人入住，您是要复制宾客卡吗?\r\n提示：如果新客人入住请退房处理后再发新卡。"]);
                        if (result1 != DialogResult.Yes)
                            return;

                        var r = await _httpClient.PostJsonAsync<BillRoomDto, BillRooms>("/Api/BillRooms/GetLastBillRooms",
                            billRoomDto);
                        if (!r.Succeeded)
                        {
                            await View.ShowError(r.Errors);
                            return;
                        }

                        billInfo.BillNo = r.Data?.BillNo ?? "";
                        billRoomDto.BillNo = r.Data?.BillNo ?? "";
                        keyType = "D";
                    }
                }
                else
                {
                    _snackbarMessageQueue.Enqueue(L.Text["当前房态不可入住"], true);
                    return;
                }
            }

            var includeConsumeOrderIsChecked = false;
            var consumeOrderTimes = new List<ConsumeOrderTimesDto>();
            // The dialog's result is not inspected: once the dialog is shown, the consume order is
            // flagged and whatever times the dialog model holds are sent. CheckInDays is the
            // whole-day count.
            if (_clientVar.EnableConsume.GetValueOrDefault() && ConsumeOrderIsChecked)
            {
                var win = Ioc.Default.GetRequiredService<ConsumeOrderTimesView>();
                var model = win.ViewModel.AS<ConsumeOrderTimesViewModel>();
                model!.CheckInDays = PlanOutDate.Subtract(InDate).Days;
                win.ShowDialog((Window)View.ParentView);
                includeConsumeOrderIsChecked = true;
                consumeOrderTimes.AddRange(model.ConsumeOrderTimes);
            }

            // From here on, the finally block clears this flag on every exit, including
            // exceptions.
            _clientVar.IsMakingCard = true;

            var lockNo = billRoomDto.LockNo;
            var guestCardOpenDblock = SystemConfig.System_GuestCardCanOpenDBLock.GetValueOrDefault();
            const bool extendACT = false;
            var isPlanOrder = billRoomDto.IsPlanOrder;
            var isPlanOrderAndPlanOverCard = false;
            billRoomDto.KeyType = keyType;

            // Writes the card with the room's lock number, area list, floors and validity window.
            // The last flag is true only for keyType "N".
            var result = await _makeGuestCardService.MakeGuestCard(lockNo, billRoomDto.AreaList, billRoomDto.FloorList ?? "",
                billRoomDto.InDate!.Value, billRoomDto.PlanOutDate!.Value, guestCardOpenDblock, extendACT,
                isPlanOrder,
                isPlanOrderAndPlanOverCard, keyType == "N", View.ParentView as ObdaNo.Shared.Views.Base.ViewBase);

            if (result.Status == 0)
            {
                _clientVar.IsMakingCard = false;
                _snackbarMessageQueue.Enqueue(result.Message.TranslateErrorX(), true);
                return;
            }

            //获取卡上的信息
            var ret = await _readerService.LS_GetCardInformation(_clientVar.LockUserCode);
            if (ret.Status == 1)
            {
                //以卡片时间为准
                //钥匙有效时间以读卡中的有效时间为准
                billRoomDto.PlanOutDate = ret.Data.EDateTime.ToDateTime();
            }

            var issueGuestCardDto = new IssueGuestCardDto
            {
                IssueGuestCardMode = IssueGuestCardMode.Normal,
                BillInfo = billInfo,
                BillRoom = billRoomDto,
                IncludeConsumeOrderIsChecked = includeConsumeOrderIsChecked,
                ConsumeOrderTimes = consumeOrderTimes,
                CurrentCardInfo = careInfo,
                CheckOutWithoutCard = checkOutWithoutCard
            };
            var r2 = await _httpClient.PostJsonAsync<IssueGuestCardDto, IssueGuestCardReturnDto>(
                "/Api/MakeCardRecord/IssueGuestCard", issueGuestCardDto);

            // If the server call fails here, the card has already been written; only the error is
            // shown.
            if (!r2.Succeeded)
            {
                await View.ShowError(r2.Errors);
                return;
            }
            
            

            _clientVar.IsMakingCard = false;


            // Names are added once each, enabling the autocomplete refill in OnGuestNameChanged.
            if (GuestName.IsNotEmptyOrNull() && Customers.All(c => c.Name != GuestName))
                Customers.Add(new Customer
                {
                    Name = GuestName,
                    IDTypeCode = SelectedPaperType?.TypeCode,
                    IDCode = IDCode
                });

            GuestName = "";
            IDCode = "";
            RoomName = "";
            RoomInfo = null;
            SelectedAreaInfo = null;
            FloorList = "";
            // Resetting StayTime to the default also recomputes the planned checkout through
            // OnStayTimeChanged.
            StayTime = SystemConfig.System_DefStayDay!.Value;
            Remark = "";

            _snackbarMessageQueue.Enqueue(L.Text["发卡入住成功"], true);
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            await View.ShowError(ex.Message);
        }
        finally
        {
            _clientVar.IsMakingCard = false;
        }
    }


    /// <summary>
    /// Shifts times before the separator back one day, then returns the date as a yyyyMMdd integer.
    /// With separator 06:00, a 03:00 check-in gets the previous day's number.
    /// </summary>
    private int GetIDDate(DateTime dateTime)
    {
        if (dateTime.Time() < SystemConfig.System_IDDateSepTime.GetValueOrDefault())
            dateTime = dateTime.AddDays(-1);
        return dateTime.ToString("yyyyMMdd").ToInt();
    }

    public MouseButtonEventHandler ExpressCheckInViewBorder_OnPreviewMouseDown => (sender, _) =>
    {
        MainViewModel.HighlightBorder(sender as System.Windows.Controls.Border);
    };

    /// <summary>
    /// This is async void. Checking plan order also checks manual in-time, so NowAction stops
    /// overwriting the planned time. Each of InDate and InTime then triggers a checkout
    /// recalculation.
    /// </summary>
    async partial void OnIsPlanOrderIsCheckedChanged(bool oldValue, bool newValue)
    {
        ModifyInDateTimeIsChecked = IsPlanOrderIsChecked;
        if (IsPlanOrderIsChecked)
        {
            (InDate, InTime) = await GetPlanCheckInDateTime();
        }
        else
        {
            InDate = DateTime.Now.Date;
            InTime = DateTime.Now.Time();
        }
    }


    /// <summary>
    /// Each mode sets which fields are editable, the stay unit and maximum, and a default stay. The
    /// planned checkout follows through OnStayTimeChanged.
    /// </summary>
    async partial void OnSelectedCalcPriceTypeChanged(SysType? oldValue, SysType? newValue)
    {
        if (SelectedCalcPriceType == null) return;
        switch (SelectedCalcPriceType.TypeCode)
        {
            //固定时间退房的数据计算
            case (int)CalcPriceTypeValue.DayRoom:
                ModifyPlanOutDateTimeIsEnabled = true;
                ModifyPlanOutDateTimeIsChecked = false;
                StayTimeIsEnabled = true;
                StayTimeUnit = L.Text["预住天数"];
                StayTimeMax = SystemConfig.System_MaxStayDay!.Value;
                // The generated setter raises change only when the value differs. Setting 0 first
                // makes sure the default always fires OnStayTimeChanged.
                StayTime = 0;
                StayTime = SystemConfig.System_DefStayDay!.Value;
                break;
            case (int)CalcPriceTypeValue.RentByHour:
                ModifyPlanOutDateTimeIsEnabled = false;
                ModifyPlanOutDateTimeIsChecked = false;
                StayTimeIsEnabled = true;
                StayTimeUnit = L.Text["预住时数"];
                StayTimeMax = SystemConfig.System_MaxStayHour!.Value;
                StayTime = 0;
                StayTime = SystemConfig.System_DefStayHour!.Value;
                break;
            case (int)CalcPriceTypeValue.NoonNight:
                ModifyPlanOutDateTimeIsEnabled = false;
                ModifyPlanOutDateTimeIsChecked = false;
                if (IsNoonNight())
                {
                    StayTimeIsEnabled = false;
                    StayTimeUnit = L.Text["预住时数"];
                    // For noon-night the maximum is the checkout hour minus the start hour.
                    StayTimeMax = SystemConfig.System_NoonNighCheckOut!.Value.Hour -
                                  SystemConfig.System_NoonNightRoomStart!.Value.Hour;

                    PlanOutDate = DateTime.Now.Date;
                    PlanOutTime = SystemConfig.System_NoonNighCheckOut!.Value;
                    StayTime = 0; // StayTime 如果 OnStayTimeChanged 这个事件在上面没有变化会导致不会重新获取值
                    // Uses the Hours component of the remaining span. At 01:30 with a 12:00
                    // checkout it gives 10, and CalcPlanOutDateTime then resets the checkout to
                    // InDate at the noon-night checkout time.
                    StayTime = (PlanOutDate + PlanOutTime.ToTimeSpan() - DateTime.Now).Hours;
                }
                else
                {
                    await View.ShowError(L.Text["当前时间不在午夜房设置的时间范围内"]);
                    // Reverting re-enters this handler with the previous mode and restores its
                    // settings. If there was no previous mode, the handler returns at the null
                    // check.
                    SelectedCalcPriceType = oldValue;
                }

                break;
        }
    }
}
