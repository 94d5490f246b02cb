/*
 * Backs a dialog that moves a bill's rooms between an unselected and a selected list and sets a
 * new planned check-out time for the selected ones. Loaded must run first: it reads the system
 * config, fetches the rooms for BillNo, keeps the eligible ones, preselects DefaultSelectedRooms
 * and seeds the date and time. Ok checks every selected room against the config limits, then
 * writes the new time and card counts onto the room objects and closes with a true result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;

using System.Collections.ObjectModel;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class ChangeGuestCardTimeViewModel : ViewModelBase
{
    private readonly HttpClient _httpClient;

    private readonly SystemConfigService _systemConfigService;

    /// <summary>
    /// Each move command removes a room from one list and adds it to the other.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BillRoomDto> unSelectRoomInfos;
    [ObservableProperty]
    private ObservableCollection<BillRoomDto> selectedRoomInfos;

    [ObservableProperty]
    private DateTime _PlanOutDate;

    [ObservableProperty]
    private TimeOnly _PlanOutTime;

    public ChangeGuestCardTimeViewModel(HttpClient httpClient, SystemConfigService systemConfigService) : base()
    {
        _httpClient = httpClient;
        _systemConfigService = systemConfigService;
        UnSelectRoomInfos = new ObservableCollection<BillRoomDto>();
        SelectedRoomInfos = new ObservableCollection<BillRoomDto>();
    }
    /// <summary>
    /// 默认选择的房间列表
    /// </summary>
    public IEnumerable<BillRoomDto> DefaultSelectedRooms { get; set; }
    /// <summary>
    /// 单号
    /// </summary>
    public string BillNo { get; set; }

    public SystemConfig SystemConfig { get; set; }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        SystemConfig = await _systemConfigService.GetConfigAsync();
        // BillNo must be set before Loaded runs because it forms the request path; on failure the
        // errors are shown and both lists stay as they were.
        var result = await _httpClient.PostAsync<List<BillRoomDto>>($"/Api/BillRooms/GetBillRooms/{BillNo}");
        if (result.Succeeded is false)
        {
            await View.ShowError(result.Errors);
            return;
        }
        UnSelectRoomInfos.ClearAll();
        //选择测试住客中的房间
        foreach (var item in result.Data)
        {
            // Status is compared as a byte, so every status up to 住客 passes, plus 测试房 beyond it.
            if (item.Status <= (byte)RoomInfo.StatusEnum.住客 || item.Status == (byte)RoomInfo.StatusEnum.测试房)
            {
                UnSelectRoomInfos.Add(item);
            }
        }
        //初始化默认选择的房间
        InitDefaultSelectedRooms();
        if (SelectedRoomInfos.Count > 0)
        {
            // The default date is the day after the first selected room's current planned
            // check-out, so a room due out 5 Mar 12:00 gives 6 Mar, and with the default time
            // added in Ok the result is later than that room's old time.
            PlanOutDate = SelectedRoomInfos.First().PlanOutDate!.Value.Date.AddDays(1);
        }
        else
        {
            PlanOutDate = DateTime.Now.Date.AddDays(1);
        }
        PlanOutTime = SystemConfig.System_DefOutTime!.Value;
    }

    public void InitDefaultSelectedRooms()
    {
        if (DefaultSelectedRooms == null)
        {
            return;
        }
        foreach (var selectedRoomInfo in DefaultSelectedRooms)
        {
            // Matching is by RoomName only; default rooms absent from the fetched list are
            // skipped.
            var unSelectRoomInfo = UnSelectRoomInfos.FirstOrDefault(r => r.RoomName == selectedRoomInfo.RoomName);
            if (unSelectRoomInfo != null)
            {
                UnSelectRoomInfos.Remove(unSelectRoomInfo);
                SelectedRoomInfos.Add(unSelectRoomInfo);
            }
        }
    }

    [RelayCommand]
    public void MoveAllRoomToRight()
    {
        if (UnSelectRoomInfos.Count == 0)
        {
            return;
        }
        // ToArray copies the items before Clear empties the source.
        SelectedRoomInfos.AddRange(UnSelectRoomInfos.ToArray());
        UnSelectRoomInfos.Clear();
    }

    [RelayCommand]
    public void MoveRoomToRight(string roomName)
    {
        // The name must be in the unselected list; First throws otherwise.
        var resultSource = UnSelectRoomInfos.First(r => r.RoomName == roomName)!;
        SelectedRoomInfos.Add(resultSource);
        UnSelectRoomInfos.Remove(resultSource);
    }

    [RelayCommand]
    public void MoveAllRoomToLeft()
    {
        if (SelectedRoomInfos.Count == 0)
        {
            return;
        }
        UnSelectRoomInfos.AddRange(SelectedRoomInfos.ToArray());
        SelectedRoomInfos.Clear();
    }

    [RelayCommand]
    public void MoveRoomToLeft(string roomName)
    {
        var resultSource = SelectedRoomInfos.First(r => r.RoomName == roomName);
        UnSelectRoomInfos.Add(resultSource);
        SelectedRoomInfos.Remove(resultSource);
    }

    [RelayCommand]
    public async Task Ok()
    {
        if (SelectedRoomInfos.Count == 0)
        {
            await View.ShowError(L.Text["请选择房间"]);
            return;
        }
        // The chosen date plus the chosen time of day: 6 Mar 00:00 plus 12:00 gives 6 Mar 12:00.
        var dateTime = PlanOutDate.Add(PlanOutTime);
        DateTime inDate, planOutDate;

        // All rooms are validated before any is changed, so one failing room leaves every room
        // untouched.
        foreach (var item in SelectedRoomInfos)
        {
            inDate = item.InDate!.Value;
            planOutDate = item.PlanOutDate!.Value;
            //验证时间是否跟原时间相同
            if (dateTime <= planOutDate)
            {
                await View.ShowError(L.Text["新预离时间要大于原预离时间"]);
                return;
            }

            #region 验证
            switch (item.CalcPriceType)
            {
                case (byte)RoomType.hourTypeEnum.全日房:
                    // Calendar days between the dates, ignoring times: in 1 Mar 23:00, out 4 Mar
                    // 08:00 gives 3, rejected if above System_MaxStayDay.
                    var days = dateTime.Date.Subtract(inDate.Date).Days;

                    if (days > SystemConfig.System_MaxStayDay!.Value)
                    {
                        await View.ShowError(L.Text["入住天数不能超{0}天", SystemConfig.System_MaxStayDay!]);
                        return;
                    }
                    break;
                case (byte)RoomType.hourTypeEnum.钟点房:
                    // Exact minutes since check-in: in 10:00, out 14:30 gives 270, so a
                    // System_MaxStayHour of 4 (240 minutes) rejects it.
                    var time = dateTime.Subtract(inDate).TotalMinutes;
                    if (time > SystemConfig.System_MaxStayHour!.Value * 60)
                    {
                        await View.ShowError(L.Text["钟点房时间超范围"]);
                        return;
                    }
                    break;
                case (byte)RoomType.hourTypeEnum.午夜房:
                    // Only the time of day of the new check-out is checked.
                    if (!IsNoonNight(dateTime.Time()))
                    {
                        await View.ShowError(L.Text["当前时间不在午夜房设置的时间范围内"]);
                        return;
                    }
                    break;
            }
            #endregion
        }
        //计算卡数分配
        foreach (var item in SelectedRoomInfos)
        {
            item.PlanOutDate = dateTime;
            var makeCardCount = item.MakeCardCount;
            var reutrnCardCount = item.ReturnCardCount ?? 0;
            // Cards made minus cards returned, with a null return counted as 0: 3 made and 1
            // returned leaves 2; a null made count stays null.
            item.MakeCardCount = makeCardCount is null ? null : (makeCardCount.Value - reutrnCardCount);
        }

        // The results stay on the room objects in SelectedRoomInfos.
        View.DialogResult = true;
    }
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }

    /// <summary>
    /// 判断当前时间是否在午夜时间段内
    /// </summary>
    /// <param name="checkTime"></param>
    /// <returns></returns>
    public bool IsNoonNight(TimeOnly? checkTime = null)
    {
        var start = SystemConfig.System_NoonNightRoomStart;
        // Without an argument the current time is used. The window is inclusive at both ends: with
        // start 00:00 and end 06:00, 06:00 passes and 06:01 fails.
        var time = checkTime ?? DateTime.Now.Time();
        if (start <= time)
        {
            var end = SystemConfig.System_NoonNightRoomEnd;
            return time <= end;
        }
        return false;
    }
}
