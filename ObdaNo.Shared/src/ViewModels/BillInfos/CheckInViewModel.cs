/*
 * Drives a WPF check-in window. Loaded fetches the lookup lists and, when BillNo is preset, an
 * existing bill. The user collects rooms through selector dialogs, and the model keeps check-in
 * time, stay length and planned checkout consistent for pricing type codes 0, 1 and 2. CheckIn
 * validates the form, stamps each room and hands them to the guest-card issuing dialog.
 * Property-change hooks chain into each other: InDate, InTime and StayTime recompute the planned
 * checkout and the consume orders, and PlanOutDate feeds back into StayTime only while
 * ModifyPlanOutDateTimeIsChecked is set. A clock job moves the check-in time from the end of
 * Loaded until Dispose unsubscribes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using Furion;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using DialogResult = System.Windows.Forms.DialogResult;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.Views.Common;
using Infrastructure.Shared.Models;
using WinWpf.Shared;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class CheckInViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    SystemConfigService systemConfigService,
    CalcPriceType calcPriceType,
    ObdaNo.Domain.Shared.ClientVar clientVar,
    CountNowTimeJob countNowTimeJob)
    : ViewModelBase
{
    #region 属性

    private readonly HttpClient _httpClient = httpClient;
    private readonly SysPowerServices  _sysPowerServices = sysPowerServices;
    private readonly SystemConfigService _systemConfigService = systemConfigService;
    private readonly CalcPriceType _calcPriceType = calcPriceType;
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar = clientVar;
    private readonly CountNowTimeJob _countNowTimeJob = countNowTimeJob;

    /// <summary>
    /// Set to "Create" or "Update" in Loaded, depending on whether BillNo was preset; CheckIn
    /// compares against "Create" to decide whether to send the bill number.
    /// </summary>
    public string CheckInAction { get; set; } = "Create";

    [ObservableProperty]
    private string _Title = "Loading";

    [ObservableProperty]
    private int _SelectedTabItemIndex;
    /// <summary>
    /// Tab 0 is disabled exactly while tab 1 is shown; OnConsumeOrderIsCheckedChanged moves back to
    /// tab 0, which re-enables it.
    /// </summary>
    partial void OnSelectedTabItemIndexChanged(int oldValue, int newValue)
    {
        if (SelectedTabItemIndex == 1)
        {
            SelectedTabItemIndex0IsEnabled = false;
        }
        else
        {
            SelectedTabItemIndex0IsEnabled = true;
        }
    }

    [ObservableProperty]
    private bool _SelectedTabItemIndex0IsEnabled = true;
    [ObservableProperty]
    private ObservableCollection<AreaInfo> _AreaInfos = [];
    [ObservableProperty]
    private ObservableCollection<RoomType> _RoomTypes = [];
    [ObservableProperty]
    private Visibility _guestCardOpenExtRooms;
    [ObservableProperty]
    private Visibility _UseArea;

    /// <summary>
    /// Room list shared with the room selector dialogs: it is handed to each selector when present
    /// and adopted from the selector when this model had none, so later dialogs reuse it.
    /// </summary>
    public IEnumerable<RoomInfosDto> DbRoomInfos { get; set; }

    [AllowNull, MaybeNull]
    private SystemConfig _SystemConfig;
    /// <summary>
    /// Fetched on first access and then cached for the life of the view model; many members
    /// dereference its nullable settings with ! and assume they are set.
    /// </summary>
    public SystemConfig SystemConfig => _SystemConfig ??= _systemConfigService.GetConfig();

    #endregion
    [ObservableProperty] 
    private bool _BillInfoIsEnabled = true;
    [ObservableProperty]
    private string? _BillNo;
    
    [ObservableProperty]
    private bool _IsPlanOrderIsEnabled = true;
    [ObservableProperty] 
    private bool _IsPlanOrderIsChecked;
    
    async partial void OnIsPlanOrderIsCheckedChanged(bool oldValue, bool newValue)
    {
        // Plan-order mode also turns on manual check-in time, which stops NowAction from
        // overwriting the planned time with the clock; leaving the mode resets the time to now.
        ModifyInDateTimeIsChecked = IsPlanOrderIsChecked;
        if(IsPlanOrderIsChecked)
        {
            (InDate, InTime) = await GetPlanCheckInDateTime();
        }
        else
        {
            InDate = DateTime.Now.Date;
            InTime = DateTime.Now.Time();
        }
    }

    public async Task<(DateTime planInDate, TimeOnly planInTime)> GetPlanCheckInDateTime()
    {
        // The default is tomorrow at one minute past the configured default checkout time, e.g.
        // 12:00 gives 12:01, and it is returned whenever the room gives no better answer.
        var planInDate = DateTime.Now.Date.AddDays(1);
        var planInTime = SystemConfig.System_DefOutTime!.Value.AddMinutes(1);
        
        // Side effect: the first bill room becomes the selected one when none is selected; with no
        // rooms at all the default is returned.
        SelectedBillRoom ??= BillRooms.FirstOrDefault();
        if (SelectedBillRoom is null)
        {
            return (planInDate, planInTime);
        }
        
        var raResult =
            await _httpClient.PostAsync<RoomInfo>("/Api/RoomInfo/ReadByRoomName/" + SelectedBillRoom.RoomName);
        // A failed lookup shows its errors and still returns the default, so the caller always
        // gets a usable time.
        if (!raResult.Succeeded)
        {
            await View.ShowError(raResult.Errors!);
            return (planInDate, planInTime);
        }

        // Empty, repairing and cleaning rooms keep the default, as does a room with no checkout
        // date.
        if (raResult.Data is not null
            && raResult.Data.StatusCode is (byte)RoomStatusCode.Empty
            or (byte)RoomStatusCode.Repairing
            or (byte)RoomStatusCode.Cleaning)
        {
            return (planInDate, planInTime);
        }

        if (raResult.Data?.CheckOutDate is null)
        {
            return (planInDate, planInTime);
        }
        
        // Only a Repaired room moves the plan to one minute after its checkout; any other status
        // falls through with the default.
        if (raResult.Data.StatusCode == (int)RoomStatusCode.Repaired)
        {
            planInDate = raResult.Data.CheckOutDate.Value.AddMinutes(1).Date;
            planInTime = raResult.Data.CheckOutDate.Value.AddMinutes(1).Time();
        }
        return (planInDate, planInTime);
    }
    
    [ObservableProperty]
    private ObservableCollection<CustomerType> _CustomerTypes = [];
    [ObservableProperty]
    private CustomerType? _SelectedCustomerType;
    /// <summary>
    /// The customer type sets the checkout time of day for daily pricing, so the planned checkout
    /// is recomputed; this does nothing until a pricing type is selected.
    /// </summary>
    partial void OnSelectedCustomerTypeChanged(CustomerType? oldValue, CustomerType? newValue)
    {
        CalcPlanOutDateTime();
    }
    [ObservableProperty]
    private string? _GuestName;
    [ObservableProperty]
    private ObservableCollection<PaperType> _PaperTypes = [];
    [ObservableProperty]
    private PaperType? _SelectedPaperType;
    [ObservableProperty]
    private string? _IDCode;

    [ObservableProperty]
    private ObservableCollection<SysType> _CalcPriceTypes = [];
    [ObservableProperty]
    private SysType? _SelectedCalcPriceType;
    async partial void OnSelectedCalcPriceTypeChanged(SysType? oldValue, SysType? newValue)
    {
        if (SelectedCalcPriceType is null)
        {
            return;
        }
        // Reconfigures the stay input for the new pricing type and resets the stay to its
        // configured default.
        switch (SelectedCalcPriceType.TypeCode)
        {
            case 0:
                ModifyPlanOutDateTimeIsEnabled = true;
                ModifyPlanOutDateTimeIsChecked = false;
                StayTimeIsEnabled = true;
                StayTimeUnit = L.Text["预住天数"];
                StayTimeMax = SystemConfig.System_MaxStayDay!.Value;
                // Set to 0 first so the default is always a change: the generated setter raises
                // OnStayTimeChanged only on a different value, and that hook recomputes checkout
                // and consume orders.
                StayTime = 0;
                StayTime = SystemConfig.System_DefStayDay!.Value;
                break;
            case 1:
                // 钟点房根据客人输入时间计算
                ModifyPlanOutDateTimeIsEnabled = false;
                ModifyPlanOutDateTimeIsChecked = false;
                StayTimeIsEnabled = true;
                StayTimeUnit = L.Text["预住时数"];
                StayTimeMax = SystemConfig.System_MaxStayHour!.Value;
                StayTime = 0;
                StayTime = SystemConfig.System_DefStayHour!.Value;
                break;
            case 2:
                // 根据系统设置的午夜房起始时间和午夜房截止时间来计算
                ModifyPlanOutDateTimeIsEnabled = false;
                ModifyPlanOutDateTimeIsChecked = false;
                if (IsNoonNight())
                {
                    StayTimeIsEnabled = false;
                    StayTimeUnit = L.Text["预住时数"];
                    // Only the hour parts count, so a start of 00:30 and a checkout of 06:00 give
                    // a maximum of 6.
                    StayTimeMax = (SystemConfig.System_NoonNighCheckOut!.Value.Hour - SystemConfig.System_NoonNightRoomStart!.Value.Hour);
                    // Checkout is fixed to today at the configured noon-night checkout time, and
                    // the stay input is disabled.
                    PlanOutDate = DateTime.Now.Date;
                    PlanOutTime = SystemConfig.System_NoonNighCheckOut!.Value;
                    StayTime = 0;
                    // Whole hours left until that checkout, truncated: at 01:20 with a 06:00
                    // checkout the span is 4h40m and StayTime becomes 4.
                    StayTime = (PlanOutDate.Add(PlanOutTime.ToTimeSpan()).Subtract(DateTime.Now)).Hours;
                }
                else
                {
                    // 不在午夜房设置的时间范围内
                    await View.ShowError(L.Text["当前时间不在午夜房设置的时间范围内"]);
                    // Assigning the old value re-runs this handler and reapplies that type's
                    // settings; if there was no old value, the null check ends it.
                    SelectedCalcPriceType = oldValue;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 是否午夜房正在使用时间范围内
    /// </summary>
    /// <param name="checkTime"></param>
    public bool IsNoonNight(TimeOnly? checkTime = null)
    {
        // Inclusive comparison of a time of day with the configured start and end; if either
        // setting is null, the lifted comparison is false and so is the result.
        return SystemConfig.System_NoonNightRoomStart <= (checkTime ?? DateTime.Now.Time()) &&
               (checkTime ?? DateTime.Now.Time()) <= SystemConfig.System_NoonNightRoomEnd;
    }
    [ObservableProperty] 
    private bool _floorListIsEnabled = true;
    [ObservableProperty] 
    private string? _FloorList;
    public List<BuildingLayer> SelectedLayers { get; set; } = new ();

    /// <summary>
    /// Opens the floor selector allowing up to four layers and an empty choice, preselecting the
    /// current layers in the building of the selected or first bill room. On OK the list is
    /// replaced in place, and FloorList becomes the layer codes joined with dots, e.g. layers 3 and
    /// 5 give "3.5"; cancel changes nothing.
    /// </summary>
    [RelayCommand]
    public void SelectFloorList()
    {
        var layersSelectorView = Ioc.Default.GetRequiredService<LayersSelectorView>();
        var layersSelectorViewModel = layersSelectorView.ViewModel.AS<LayersSelectorViewModel>();
        layersSelectorViewModel.MustSelect = false;
        layersSelectorViewModel.MaxSelect = 4;
        layersSelectorViewModel.DefaultSelectedLayers = SelectedLayers;
        layersSelectorViewModel.DefaultSelectedBuildingCode = SelectedBillRoom?.BuildingCode ??
            BillRooms.FirstOrDefault()?.BuildingCode;
        if (!layersSelectorView.ShowDialog((Window)View).GetValueOrDefault())
        {
            return;
        }

        SelectedLayers.ClearAll().AddRange(layersSelectorViewModel.SelectedLayers.ToArray());
        FloorList = SelectedLayers.Select(l => l.LayerCode).StringJoin(".");
    }

    /// <summary>
    /// 当前入住单的入住时间和离开时间相关属性是否编辑
    /// </summary>
    [ObservableProperty] 
    private bool _ModifyInDateTimeIsEnabled;

    /// <summary>
    /// Also freezes the check-in time: while set, NowAction leaves InDate and InTime alone.
    /// </summary>
    [ObservableProperty] 
    private bool _ModifyInDateTimeIsChecked;

    [ObservableProperty] 
    private DateTime _InDate = DateTime.Now.Date;
    partial void OnInDateChanged(DateTime oldValue, DateTime newValue)
    {
        // In manual checkout mode the stay length follows the dates; otherwise the checkout
        // follows the stay length.
        if (ModifyPlanOutDateTimeIsChecked)
        {
            CalcStayTime();
        }
        else
        {
            CalcPlanOutDateTime();
        }
    }
    [ObservableProperty] 
    private TimeOnly _InTime = DateTime.Now.Time();
    partial void OnInTimeChanged(TimeOnly oldValue, TimeOnly newValue)
    {
        if (ModifyPlanOutDateTimeIsChecked)
        {
            CalcStayTime();
        }
        else
        {
            CalcPlanOutDateTime();
        }
    }
    [ObservableProperty] 
    private bool _StayTimeIsEnabled = true;

    [ObservableProperty] 
    private string _StayTimeUnit = "Loading";

    [ObservableProperty] 
    private int _StayTimeMax;

    [ObservableProperty] 
    private int _StayTime;
    partial void OnStayTimeChanged(int oldValue, int newValue)
    {
        // Checkout is recomputed first because CalcConsumeOrderTimes counts days from PlanOutDate.
        CalcPlanOutDateTime();
        CalcConsumeOrderTimes();
    }

    private void CalcPlanOutDateTime()
    {
        // Derives PlanOutDate and PlanOutTime from InDate, InTime and StayTime according to the
        // pricing type, and returns unchanged when no type is selected.
        if (SelectedCalcPriceType is null)
        {
            return;
        }
        switch (SelectedCalcPriceType.TypeCode)
        {
            case 0:
                // Check-ins before the day-split time count toward the previous day, so one day
                // less is added: with a 06:00 split and a 1-day stay, a check-in on day D at 03:00
                // leaves on D, and one at 14:00 leaves on D+1.
                if (InTime < SystemConfig.System_IDDateSepTime)
                {
                    PlanOutDate = InDate.AddDays(StayTime - 1);
                }
                else
                {
                    PlanOutDate = InDate.AddDays(StayTime);
                }

                // Built-in customer types always use the system default checkout time; other types
                // use their own EndTime and fall back to the default when it is null.
                if (SelectedCustomerType?.IsBuildInType() ?? false)
                {
                    PlanOutTime = SystemConfig.System_DefOutTime!.Value;
                }
                else
                {
                    PlanOutTime = SelectedCustomerType?.EndTime ?? SystemConfig.System_DefOutTime!.Value;
                }
                break;
            case 1:
                {
                    // Hourly stays add whole hours and may cross midnight: day D at 22:00 plus 3
                    // hours gives D+1 at 01:00.
                    var planOutDateTime = (InDate.Add(InTime).AddHours(StayTime));
                    PlanOutDate = planOutDateTime.Date;
                    PlanOutTime = planOutDateTime.Time();
                }
                break;
            case 2:
                // Noon-night stays leave on the check-in date at the configured checkout time.
                PlanOutDate = InDate;
                PlanOutTime = SystemConfig.System_NoonNighCheckOut!.Value;
                break;
            default:
                break;
        }
    }
    [ObservableProperty] 
    private bool _ModifyPlanOutDateTimeIsEnabled = true;
    [ObservableProperty] 
    private bool _ModifyPlanOutDateTimeIsChecked;

    [ObservableProperty] 
    private DateTime _PlanOutDate;
    partial void OnPlanOutDateChanged(DateTime oldValue, DateTime newValue)
    {
        // Changes that CalcPlanOutDateTime makes in automatic mode stop here; only manual checkout
        // edits recompute the stay length.
        if (ModifyPlanOutDateTimeIsChecked)
        {
            CalcStayTime();
        }
    }
    [ObservableProperty] 
    private TimeOnly _PlanOutTime;

    private void CalcStayTime()
    {
        // Inverse of CalcPlanOutDateTime for daily pricing only. Setting StayTime runs
        // CalcPlanOutDateTime, which lands on the same PlanOutDate for non-negative spans, so the
        // chain of hooks settles.
        if (SelectedCalcPriceType is null)
        {
            return;
        }
        switch (SelectedCalcPriceType.TypeCode)
        {
            case 0:
                // Only whole days count, and time of day is ignored; check-ins before the day-split
                // time count one day more, matching CalcPlanOutDateTime. A negative span is clamped
                // to 1, but a span of exactly zero stays 0.
                StayTime = (PlanOutDate.Subtract(InDate)).Days + (InTime < SystemConfig.System_IDDateSepTime ? 1 : 0);
                if (StayTime < 0)
                {
                    StayTime = 1;
                }
                break;
            default:
                break;
        }
    }
    [ObservableProperty] 
    private string? _RoomName;
    public KeyEventHandler RoomName_OnKeyDown
    {
        get
        {
            return (_, e) =>
            {
                // Enter in a non-blank room-name box runs AddRoom with no owner, which falls back
                // to View, and clears the box after the modal dialog returns.
                if (e.Key != Key.Enter || !RoomName.IsNotNullOrWhiteSpace())
                {
                    return;
                }
                AddRoomCommand.Execute(null);
                RoomName = "";
            };
        }
    }
    
    public List<RoomInfosDto> GetExceptIRooms()
    {
        // Builds name-only entries for the rooms already on the bill, which AddRoom passes to the
        // selector as ExceptRooms.
        var result = BillRooms.Select(billRoom => new RoomInfosDto()
        {
            rn = billRoom.RoomName
        }).ToList();
        return result;
    }
    
    /// <summary>
    /// Opens the room selector prefilled with the typed name, limited to plan-order rooms while
    /// plan-order mode is on, and excluding rooms already on the bill; cancel adds nothing.
    /// </summary>
    [RelayCommand]
    public void AddRoom(Window? sender)
    {
        var roomsSelectorView = Ioc.Default.GetRequiredService<RoomsSelectorView>();
        // 根据房号添加
        var roomsSelectorViewModel = roomsSelectorView.ViewModel.AS<RoomsSelectorViewModel>();
        if (DbRoomInfos is not null)
        {
            roomsSelectorViewModel.DbRoomInfos = DbRoomInfos;
        }
        // 其他操作只可预登记选定 “可预登记” 的房间
        roomsSelectorViewModel.ShowCanPlanOrderOnly = IsPlanOrderIsChecked;
        roomsSelectorViewModel.ExceptRooms = GetExceptIRooms();


        roomsSelectorViewModel.SetRoomName(RoomName!);
        if (!roomsSelectorView.ShowDialog(sender ?? View).GetValueOrDefault())
        {
            return;
        }

        // Adopts the selector's room list only when this model had none, so an existing list is
        // never replaced.
        if (roomsSelectorViewModel.DbRoomInfos is not null && DbRoomInfos is null)
        {
            DbRoomInfos = roomsSelectorViewModel.DbRoomInfos;
        }

        foreach (var selectedRoomInfo in roomsSelectorViewModel.SelectedRoomInfos)
        {
            // Rooms already on the bill are skipped, so picking a room twice has no effect; rooms
            // whose cc is not below mc are skipped too.
            if (BillRooms.Any(b => b.RoomName == selectedRoomInfo.rn))
            {
                continue;
            }

            if (selectedRoomInfo.cc >= selectedRoomInfo.mc)
            {
                continue;
            }
            // New rows start with the configured default card count. Area1 is copied from a4 only
            // when areas are enabled, and Area2 and ExtRooms start empty.
            BillRoomDto billRoomDto = new()
            {
                BuildingCode = selectedRoomInfo.bc,
                LayerCode = selectedRoomInfo.lc,
                RoomCode = selectedRoomInfo.rc,
                SubRoomCode = selectedRoomInfo.sr,
                RoomName = selectedRoomInfo.rn,
                LockNo = selectedRoomInfo.ln,
                RoomTypeId = selectedRoomInfo.ri,
                Price = selectedRoomInfo.rp is null ? null : (decimal)selectedRoomInfo.rp.Value,
                MakeCardCount = SystemConfig.System_DefaultGuestCardCountOneRoom!.Value,
                Area1 =  SystemConfig.System_UseArea == true ? selectedRoomInfo.a4 : null,
                Area2 = null,
                ExtRooms = null,
                Remark = selectedRoomInfo.r
            };
            BillRooms.Add(billRoomDto);
        }

        // Updates the card total, the empty-list placeholder and the select-all state after the
        // additions.
        RefreshBillRooms();
    }
    
    [ObservableProperty]
    private ObservableCollection<BillRoomDto> _BillRooms = new();

    [ObservableProperty] 
    private BillRoomDto? _SelectedBillRoom;
    
    [ObservableProperty]
    private Visibility _BillRoomsVisibility = Visibility.Collapsed;

    [ObservableProperty] 
    private int _TotalMakeCardCount;
    /// <summary>
    /// Runs after every change to the room list or card counts: sums MakeCardCount with null
    /// counted as 0, shows the placeholder only when the list is empty, and re-derives the
    /// select-all checkbox.
    /// </summary>
    public void RefreshBillRooms()
    {
        TotalMakeCardCount = BillRooms.Sum(b => b.MakeCardCount ?? 0);
        BillRoomsVisibility = BillRooms.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        RowClickHandle();
    }
    public TextChangedEventHandler MakeCardCount_OnValueChanged
    {
        get
        {
            return (sender, _) =>
            {
                if (sender is not TextBox txt)
                {
                    return;
                }

                // Blank, non-numeric or out-of-range counts (outside 0–255) reset to 1 with the
                // text selected, so the next keystroke replaces it; valid input refreshes the
                // total.
                if (txt.Text.IsNullOrWhiteSpace() || !txt.Text.IsNumeric()
                                                  || txt.Text.ToInt() is < 0 or > 255)
                {
                    txt.Text = "1";
                    txt.SelectionStart = txt.Text.Length;
                    txt.SelectAll();
                }
                else
                {
                    RefreshBillRooms();
                }
            };
        }
    }
    
    [ObservableProperty]
    private bool? _isCheckedAll = false;
    /// <summary>
    /// Writes the backing field and raises the notification directly, bypassing the generated
    /// setter so that OnIsCheckedAllChanged does not push the header state back onto every row
    /// while it is only being synced.
    /// </summary>
    private void SetIsCheckedAll(bool? val)
    {
        if (_isCheckedAll == val)
        {
            return;
        }
        _isCheckedAll = val;
        OnPropertyChanged(nameof(IsCheckedAll));
    }
    [RelayCommand]
    public void RowClickHandle()
    {
        // Tri-state header: false when no row is checked, true when all are, null for a mix; an
        // empty list counts as none checked.
        var checkedCount = BillRooms.Count(r => r.IsChecked);
        if (checkedCount == 0)
        {
            SetIsCheckedAll(false);
        }
        else if (checkedCount == BillRooms.Count)
        {
            SetIsCheckedAll(true);
        }
        else
        {
            SetIsCheckedAll(null);
        }
    }
    partial void OnIsCheckedAllChanged(bool? oldValue, bool? newValue)
    {
        // Only a definite true or false from the header is pushed to every row; null means a mix
        // and changes nothing.
        if (!newValue.HasValue)
        {
            return;
        }

        foreach (var billRoom in BillRooms)
        {
            billRoom.IsChecked = newValue.Value;
        }
    }
    [ObservableProperty] 
    private bool _ConsumeOrderIsEnabled = true;
    [ObservableProperty] 
    private bool _ConsumeOrderIsChecked = true;

    partial void OnConsumeOrderIsCheckedChanged(bool oldValue, bool newValue)
    {
        // Turning ordering off returns to tab 0, which re-enables it, and the recalculation then
        // leaves the order list empty.
        if (!newValue)
        {
            SelectedTabItemIndex = 0;
        }
        CalcConsumeOrderTimes();
    }

    [ObservableProperty]
    private ObservableCollection<ConsumeOrderTimesDto> _ConsumeOrderTimes = new();

    [ObservableProperty] 
    private Visibility _consumeOrderTimesVisibility = Visibility.Collapsed;

    public List<CardConsumeType> CardConsumeTypes { get; set; } = new ();

    public void CalcConsumeOrderTimes()
    {
        // Rebuilds the order list from scratch, and it stays empty while ordering is off. Types
        // flagged CountByCheckInDay get the calendar days between InDate and PlanOutDate, clamped
        // at 0; other types get their DefaultAmount. A two-day stay gives 2, and a same-day stay
        // gives 0 because time of day is ignored.
        ConsumeOrderTimes.Clear();

        if (!ConsumeOrderIsChecked)
        {
            return;
        }
        
        var stayDay = (PlanOutDate.Subtract(InDate)).Days;
        if (stayDay <= 0)
        {
            stayDay = 0;
        }
        foreach (var item in CardConsumeTypes)
        {
            var orderTimes = item.DefaultAmount;
            if (item.CountByCheckInDay == true)
            {
                orderTimes = stayDay;
            }
            ConsumeOrderTimesDto consumeOrderTimesDto = new()
            {
                AutoCode = 0,
                TypeCode = item.TypeCode,
                ConsumeName = item.ConsumeName,
                OrderTimes = orderTimes,
                ConsumeTimes = 0,
                LeftTimes = orderTimes
            };
            ConsumeOrderTimes.Add(consumeOrderTimesDto);
        }

        // The placeholder shows only when no orders were produced.
        ConsumeOrderTimesVisibility = ConsumeOrderTimes.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    public TextChangedEventHandler OrderTimes_OnValueChanged
    {
        get
        {
            return (sender, _) =>
            {
                if (sender is not TextBox txt)
                {
                    return;
                }

                // Same reset-to-1 rule as the card count, but with a range of 0–32766 and no
                // refresh afterwards.
                if (txt.Text.IsNullOrWhiteSpace() || !txt.Text.IsNumeric()
                                                  || txt.Text.ToInt() is < 0 or > 32766)
                {
                    txt.Text = "1";
                    txt.SelectionStart = txt.Text.Length;
                    txt.SelectAll();
                }
            };
        }
    }
    private async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        // Checks the given function, defaulting to this window's menu code; errors are shown only
        // when showError is true, and any failure returns false.
        var loginInfoMenuAuthorize = await _sysPowerServices.GetPower(funcID ?? (int)MenuCode.已入住单关联房间);
        if (loginInfoMenuAuthorize.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(loginInfoMenuAuthorize.Errors!);
        }
        return false;
    }
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var showError = true;

        // 检查权限
        if (!await HasPower(showError))
        {
            View.ShowNoAccessPage();
        }
        
        // The lookup lists load in sequence. The first failed request shows its errors and ends
        // loading, leaving later lists, the pricing type and the clock subscription unset.
        var crtResult = await _httpClient.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll");
        if (!crtResult.Succeeded)
        {
            await View.ShowError(crtResult.Errors!);
            return;
        }

        CustomerTypes.ClearAll().AddRange([..crtResult.Data!]);
        // The first customer type is preselected; its change hook finds no pricing type yet and
        // does nothing.
        SelectedCustomerType = CustomerTypes.FirstOrDefault();

        var ptResult = await _httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!ptResult.Succeeded)
        {
            await View.ShowError(ptResult.Errors!);
            return;
        }

        PaperTypes.ClearAll().AddRange([..ptResult.Data!]);
        SelectedPaperType = PaperTypes.FirstOrDefault();

        var aiResult = await _httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!aiResult.Succeeded)
        {
            await View.ShowError(aiResult.Errors!);
            return;
        }

        AreaInfos.ClearAll().AddItem(new AreaInfo(){AreaCode = -1,AreaName = ""}).AddRange([..aiResult.Data!]);

        var rtResult = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!rtResult.Succeeded)
        {
            await View.ShowError(rtResult.Errors!);
            return;
        }

        RoomTypes.ClearAll().AddRange([..rtResult.Data!]);

        var ctResult = await _httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllAuth");
        if (!ctResult.Succeeded)
        {
            await View.ShowError(ctResult.Errors!);
            return;
        }
        CardConsumeTypes.AddRange(ctResult.Data!);

        CalcPriceTypes.ClearAll().AddRange([.._calcPriceType.Items]);

        // A blank BillNo means a new bill: the box shows localized placeholder text, which CheckIn
        // replaces with an empty number. A preset BillNo adds rooms to that bill, locks the bill
        // fields and copies its guest data.
        if (BillNo.IsNullOrWhiteSpace())
        {
            CheckInAction = "Create";

            Title = L.Text["入住登记"];
            BillNo = L.Text["自动产生"];
            BillInfoIsEnabled = true;
        }
        else
        {
            CheckInAction = "Update";
            
            Title = L.Text["入住登记(加房)"];
            BillInfoIsEnabled = false;

            var billInfo = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
            if (!billInfo.Succeeded)
            {
                await View.ShowError(billInfo.Errors!);
                return;
            }
            if (billInfo.Data is null)
            {
                await View.ShowError(L.Text["未找到入住单信息"]);
                return;
            }

            BillNo = billInfo.Data.BillNo!;
            // Setting this to true runs the plan-order hook, which fetches the planned check-in
            // time and turns on manual check-in time.
            IsPlanOrderIsChecked = billInfo.Data.BillState == (int)BillState.预登记;
            SelectedCustomerType = CustomerTypes.FirstOrDefault(c => c.TypeCode == billInfo.Data.CheckInTypeCode);
            GuestName = billInfo.Data.GuestName;
            SelectedPaperType = PaperTypes.FirstOrDefault(p => p.TypeCode == billInfo.Data.IDType);
            IDCode = billInfo.Data.IDCode;
        }
        // 当前时间是不是午夜房正在使用时间范围内
        if (IsNoonNight())
        {
            // Inside the noon-night window the last pricing type is preselected, otherwise the
            // first; either assignment runs OnSelectedCalcPriceTypeChanged, which sets up the stay
            // fields and the checkout.
            SelectedCalcPriceType = CalcPriceTypes.LastOrDefault();
        }
        else
        {
            SelectedCalcPriceType = CalcPriceTypes.FirstOrDefault();
        }

        if (_clientVar.EnableConsume == true)
        {
            // Consume ordering needs the client setting and a second permission, checked without
            // an error message; it starts ticked exactly when it is enabled.
            ConsumeOrderIsEnabled = await HasPower(false, (int)MenuCode.充值);
            ConsumeOrderIsChecked = ConsumeOrderIsEnabled;
        }
        else
        {
            ConsumeOrderIsEnabled = false;
            ConsumeOrderIsChecked = false;
        }

        IsPlanOrderIsEnabled = true;

        // Floor selection and extra rooms are offered only for the E2man reader type with the
        // matching system settings.
        FloorListIsEnabled = SystemConfig.System_UseElevator == true && _clientVar.ReaderType == ReaderType.E2man;

        ModifyInDateTimeIsEnabled = SystemConfig.System_EnableUserModifyCheckInTime!.Value;
        UseArea = SystemConfig.System_UseArea == true ? Visibility.Visible :  Visibility.Collapsed;
        GuestCardOpenExtRooms = SystemConfig.System_GuestCardOpenExtRooms == true && _clientVar.ReaderType == ReaderType.E2man ? Visibility.Visible :  Visibility.Collapsed;
        // Subscribed last, so the clock drives InDate and InTime only after a complete load;
        // Dispose removes the subscription.
        _countNowTimeJob.NowAction += NowAction;
    }
    private void NowAction(DateTime now)
    {
        // Keeps the check-in time on the clock until manual editing is turned on, either by the
        // user or by plan-order mode.
        if (ModifyInDateTimeIsChecked)
        {
            return;
        }
        InDate = now.Date;
        InTime = now.Time();
    }
    public override void Dispose()
    {
        // Unsubscribing keeps the job from holding and updating this view model after the window
        // goes away.
        _countNowTimeJob.NowAction -= NowAction;
        base.Dispose();
    }

    [RelayCommand]
    public async Task BatchDeleteBillRooms()
    {
        // Nothing happens unless at least one row is checked and the user confirms with Yes.
        if (BillRooms.All(b => !b.IsChecked))
        {
            return;
        }

        if (await View.ShowConfirm(L.Text["确定要删除所选房间吗?"]) != DialogResult.Yes)
        {
            return;
        }
        
        BillRooms.RemoveWhere(b=>b.IsChecked);
        RefreshBillRooms();
    }

    [RelayCommand]
    public void BatchEditBillRooms()
    {
        if (BillRooms.All(b => !b.IsChecked))
        {
            return;
        }

        var batchEditBillRoomView = Ioc.Default.GetRequiredService<BatchEditBillRoomView>();
        var batchEditBillRoomViewModel = batchEditBillRoomView.ViewModel.AS<BatchEditBillRoomViewModel>();
        if (!batchEditBillRoomView.ShowDialog((Window)View).GetValueOrDefault())
        {
            return;
        }

        // Only the fields whose checkboxes were ticked in the batch dialog are applied; a ticked
        // area with no selection clears that area on every checked room.
        foreach (var item in BillRooms.Where(b => b.IsChecked))
        {
            if (batchEditBillRoomViewModel.Area1IsChecked)
            {
                item.Area1 = batchEditBillRoomViewModel.SelectedArea1Info?.AreaCode;
            }

            if (batchEditBillRoomViewModel.Area2IsChecked)
            {
                item.Area2 = batchEditBillRoomViewModel.SelectedArea2Info?.AreaCode;
            }

            if (batchEditBillRoomViewModel.MakeCardCountIsChecked)
            {
                item.MakeCardCount = batchEditBillRoomViewModel.MakeCardCount;
            }
        }
        RefreshBillRooms();
    }

    [RelayCommand]
    public void DeleteBillRooms()
    {
        if (SelectedBillRoom is null)
        {
            return;
        }
        // Removes only the highlighted row, regardless of the checkboxes.
        BillRooms.Remove(SelectedBillRoom);
        RefreshBillRooms();
    }

    [RelayCommand]
    public void ClearArea()
    {
        if (SelectedBillRoom is null)
        {
            return;
        }

        // Clears both area codes of the highlighted room only.
        SelectedBillRoom.Area1 = null;
        SelectedBillRoom.Area2 = null;
    }

    [RelayCommand]
    public void SelectExtRooms()
    {
        if (SelectedBillRoom is null)
        {
            return;
        }

        // Picks up to three extra rooms for the highlighted room, none required, never including
        // that room itself. With no saved list the other rooms on the bill are preselected;
        // otherwise the saved comma-separated names are.
        var roomsSelectorView = Ioc.Default.GetRequiredService<RoomsSelectorView>();
        var roomsSelectorViewModel = roomsSelectorView.ViewModel.AS<RoomsSelectorViewModel>();
        if (DbRoomInfos is not null)
        {
            roomsSelectorViewModel.DbRoomInfos = DbRoomInfos;
        }
        roomsSelectorViewModel.MaxSelect = 3;
        roomsSelectorViewModel.MustSelectRoom = false;
        roomsSelectorViewModel.ShowEmptyCleanRoomOnly = false;
        roomsSelectorViewModel.ShowRepairingRoom = false;
        roomsSelectorViewModel.ShowCleaningRoom = false;
        roomsSelectorViewModel.ExceptRooms = [new RoomInfosDto() { rn = SelectedBillRoom.RoomName }];
        if (SelectedBillRoom.ExtRooms.IsNullOrWhiteSpace())
        {
            roomsSelectorViewModel.DefaultSelectedRooms = BillRooms.Where(b => b.RoomName != SelectedBillRoom.RoomName)
                .Select(b => new RoomInfosDto() { rn = b.RoomName });
        }
        else
        {
            roomsSelectorViewModel.DefaultSelectedRooms = SelectedBillRoom.ExtRooms.Split(',')
                .Select(roomName => new RoomInfosDto() { rn = roomName });
        }
        if (!roomsSelectorView.ShowDialog((Window)View).GetValueOrDefault())
        {
            return;
        }

        if (roomsSelectorViewModel.DbRoomInfos is not null && DbRoomInfos is null)
        {
            DbRoomInfos = roomsSelectorViewModel.DbRoomInfos;
        }
        // Room names are stored comma-joined, matching the Split(',') above, and lock numbers
        // space-joined.
        SelectedBillRoom.ExtRooms = roomsSelectorViewModel.SelectedRoomInfos.Select(r => r.rn).StringJoin(",");
        SelectedBillRoom.ExtRoomsLockNoList = roomsSelectorViewModel.SelectedRoomInfos.Select(r => r.ln).StringJoin(" ");
    }

    [RelayCommand]
    public async Task CheckIn()
    {
        // 检查权限
        if (!await HasPower())
        {
            return;
        }
        
        // 基本属性校验
        // 入住房间不能为0
        if (BillRooms.Count == 0)
        {
            await View.ShowError(L.Text["至少选择一个房间"]);
            return;
        }

        if (TotalMakeCardCount <= 0)
        {
            await View.ShowError(L.Text["制卡总数量不能为0"]);
            return;
        }

        // 入住时间不能大于离开时间
        if (InDate.Add(InTime) >= PlanOutDate.Add(PlanOutTime) ||
            InDate.Add(InTime) < "2000-01-01".ToDateTime() || InDate.Add(InTime) > "2080-01-01".ToDateTime() ||
            PlanOutDate.Add(PlanOutTime) < "2000-01-01".ToDateTime() || PlanOutDate.Add(PlanOutTime) > "2080-01-01".ToDateTime())
        {
            await View.ShowError(L.Text["起始时间不能大于结束时间"]);
            return;
        }

        if (SelectedCalcPriceType is null)
        {
            await View.ShowError(L.Text["请选择计价方式"]);
            return;
        }
        
        if (SelectedCustomerType is null)
        {
            await View.ShowError(L.Text["请选择客户类别"]);
            return;
        }
        
        switch (SelectedCalcPriceType.TypeCode)
        {
            case 0:
                // The daily limit counts calendar days between the dates; the hourly limit
                // compares total minutes, so a 4-hour maximum allows up to 240 minutes.
                if (PlanOutDate.Subtract(InDate).Days > SystemConfig.System_MaxStayDay!.Value)
                {
                    await View.ShowError(L.Text["入住天数不能超{0}天", SystemConfig.System_MaxStayDay!]);
                    return;
                }
                break;
            case 1:
                if (PlanOutDate.Add(PlanOutTime).Subtract(InDate.Add(InTime)).TotalMinutes > SystemConfig.System_MaxStayHour!.Value * 60)
                {
                    await View.ShowError(L.Text["钟点房时间超范围"]);
                    return;
                }
                break;
            case 2:
                // 不在午夜房设置的时间范围内
                if (!IsNoonNight(InTime))
                {
                    await View.ShowError(L.Text["当前时间不在午夜房设置的时间范围内"]);
                    return;
                }
                break;
            default:
                break;
        }
        
        // Guest name and ID code are cut to 50 characters before sending, and the shortened values
        // also show in the form.
        if (GuestName?.Length > 50)
        {
            GuestName = GuestName[..50];
        }
        if (IDCode?.Length > 50)
        {
            IDCode = IDCode[..50];
        }
        // New bills send an empty number. BillDate follows the day-split rule of GetIDDate, and
        // GuestNo reuses the guest name.
        var billInfo = new BillInfo()
        {
            BillNo = CheckInAction == "Create" ? "" : BillNo,
            BillState = (byte)(IsPlanOrderIsChecked ? BillState.预登记 : BillState.已入住),
            BillType = (byte)(IsPlanOrderIsChecked ? BillType.预登记 : BillType.入住),
            BillDate = GetIDDate(InDate.Add(InTime)),
            CheckInTypeCode = SelectedCustomerType.TypeCode,
            GuestNo = GuestName,
            GuestName = GuestName,
            IDType = SelectedPaperType?.TypeCode,
            IDCode = IDCode,
            // 其它不用填写
        };
        
        foreach (var billRoom in BillRooms)
        {
            // Each room carries its own copy of the shared stay settings, with date and time
            // joined into single DateTime values.
            billRoom.IsPlanOrder = IsPlanOrderIsChecked;
            billRoom.CalcPriceType = SelectedCalcPriceType.TypeCode;
            billRoom.InDate = InDate.Add(InTime);
            billRoom.PlanOutDate = PlanOutDate.Add(PlanOutTime);
            billRoom.FloorList = FloorList;
        }
        
        // The issuing dialog receives the bill, every room as not yet issued, and a new list of
        // the consume orders.
        var issueGuestCardView = Ioc.Default.GetRequiredService<IssueGuestCardView>();
        var issueGuestCardViewModel = issueGuestCardView.ViewModel.AS<IssueGuestCardViewModel>();
        issueGuestCardViewModel.IssueGuestCardMode = IssueGuestCardMode.MakeCard;
        issueGuestCardViewModel.BillInfo = billInfo;
        issueGuestCardViewModel.UnIssueBillRooms.AddRange(BillRooms.ToArray());
        
        issueGuestCardViewModel.ConsumeOrderTimes = ConsumeOrderTimes.ToList();
        issueGuestCardView.ShowDialog((Window)View);
        ((Window)View).Close();
    }
    /// <summary>
    /// 根据日期得到身份证日期
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    private int GetIDDate(DateTime dateTime)
    {
        var time = dateTime.Time();
        // Times before the day-split setting count toward the previous day: with a 06:00 split, a
        // 03:00 check-in is dated the day before. The date is returned as the eight-digit yyyyMMdd
        // number.
        if (time < SystemConfig.System_IDDateSepTime)
        {
            dateTime = dateTime.AddDays(-1);
        }
        return dateTime.ToString("yyyyMMdd").ToInt();
    }

    [RelayCommand]
    public void Close()
    {
        ((Window)View).Close();
    }
}
