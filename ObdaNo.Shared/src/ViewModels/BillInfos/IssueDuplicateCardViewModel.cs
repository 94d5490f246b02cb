/*
 * Backs a dialog for issuing a duplicate room card on a bill. BillNo and DefaultSelectedBillRoom
 * are read by Loaded, which fetches the system config, the paper types and the bill's rooms, then
 * preselects a room. Choosing a room splits its planned checkout into separate date and time
 * fields. Ok validates those fields against the room's check-in time and writes the results
 * straight into the selected BillRoomDto before setting DialogResult.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class IssueDuplicateCardViewModel(HttpClient httpClient, SystemConfigService systemConfigService, ObdaNo.Domain.Shared.ClientVar clientVar)
    : ViewModelBase
{
    [ObservableProperty]
    private ObservableCollection<BillRoomDto> billRooms = new();

    [ObservableProperty]
    private ObservableCollection<PaperType> paperTypes = new();

    [ObservableProperty]
    private BillRoomDto selectedBillRoom;

    [ObservableProperty]
    private DateTime planOutDate;

    [ObservableProperty]
    private TimeOnly planOutTime;

    [ObservableProperty]
    private string guestName;

    [ObservableProperty]
    private PaperType selectedPaperType;

    [ObservableProperty]
    private string iDCode;

    [ObservableProperty]
    private bool consumeOrderIsEnabled;

    [ObservableProperty]
    private bool consumeOrderIsChecked;

    public string BillNo { get; set; }

    public BillRoomDto DefaultSelectedBillRoom { get; set; }

    public SystemConfig SystemConfig { get; set; }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        SystemConfig = await systemConfigService.GetConfigAsync();
        // If this request fails, the method returns early, so the room list is never loaded and
        // SelectedBillRoom stays null.
        var pt = await httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!pt.Succeeded)
        {
            await View.ShowError(pt.Errors);
            return;
        }
        PaperTypes.ClearAll().AddRange(pt.Data.ToArray());
        SelectedPaperType = PaperTypes.FirstOrDefault();

        var br = await httpClient.PostAsync<List<BillRoomDto>>($"/Api/BillRooms/GetBillRooms/{BillNo}");
        if (!br.Succeeded)
        {
            await View.ShowError(br.Errors);
            return;
        }
        BillRooms.ClearAll();
        foreach (var item in br.Data)
        {
            // Only rooms with status 0, 1 or 3 become selectable; all others are dropped.
            if (item.Status is 0 or 1 or 3)
            {
                BillRooms.Add(item);
            }
        }
        // Rooms are matched to the default by RoomName. With no match it falls back to the first
        // room, or null when the list is empty.
        SelectedBillRoom = BillRooms.FirstOrDefault(b => b.RoomName == DefaultSelectedBillRoom?.RoomName) ?? BillRooms.FirstOrDefault();
        ConsumeOrderIsEnabled = clientVar.EnableConsume.GetValueOrDefault();
        // The checkbox starts checked exactly when it is enabled; a null EnableConsume counts as
        // false for both.
        ConsumeOrderIsChecked = ConsumeOrderIsEnabled;
    }

    partial void OnSelectedBillRoomChanged(BillRoomDto oldValue, BillRoomDto newValue)
    {
        if (SelectedBillRoom == null) return;
        // PlanOutDate.Value assumes the room has a planned checkout. Ok later recombines this date
        // with the time part.
        PlanOutDate = SelectedBillRoom.PlanOutDate.Value.Date;
        PlanOutTime = SelectedBillRoom.PlanOutDate.Value.Time();
    }

    [RelayCommand]
    public async Task Ok()
    {
        if (SelectedBillRoom == null)
        {
            await View.ShowError(L.Text["请选择房间"]);
            return;
        }
        // Rooms with status 3 keep their recorded check-in time; every other room is treated as
        // checking in now.
        if ((int?)SelectedBillRoom.Status == 3)
        {
            SelectedBillRoom.InDate = SelectedBillRoom.InDate;
        }
        else
        {
            SelectedBillRoom.InDate = DateTime.Now;
        }
        // The planned checkout must be strictly later than check-in. For example, a 14:00 check-in
        // with a checkout of 14:00 on the same day is rejected.
        if (PlanOutDate.Add(PlanOutTime) <= SelectedBillRoom.InDate)
        {
            await View.ShowError(L.Text["预离时间不能小于入住时间"]);
            return;
        }
        // This changes the shared DTO itself rather than a copy.
        SelectedBillRoom.MakeCardCount = 1;
        SelectedBillRoom.PlanOutDate = PlanOutDate.Add(PlanOutTime);
        View.DialogResult = true;
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
