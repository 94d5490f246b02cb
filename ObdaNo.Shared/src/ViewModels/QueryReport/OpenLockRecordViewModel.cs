/*
 * Reads door-opening records from a data card or a handheld collector through the reader service,
 * looks up the room name on the server, posts the records to the server and shows the returned
 * list, newest first, in the view's grid. Loaded runs a permission check and clears the header
 * fields and the list. ReadOpenData fills OpenRecords, and Export, ViewMakeCardRecord and SortById
 * then work on that list and on the QueryDataGrid of the OpenLockRecordView. The shared ClientVar
 * carries the IsReadingCard flag for as long as a read is running.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.Views.QueryReport;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class OpenLockRecordViewModel : UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    /// <summary>
    /// Supplies the Items list that maps each record's OpenKind code to a display name.
    /// </summary>
    private readonly OpenLockType _openType;
    private readonly ReaderService _readerService;
    /// <summary>
    /// Shared client state: the current card type, whether the handheld is connected, and the
    /// IsReadingCard flag that this class sets.
    /// </summary>
    private readonly ClientVar _clientVar;
    
    [ObservableProperty]
    private Visibility _titleVisibility = Visibility.Collapsed;
    
    [ObservableProperty]
    private string? _buildingCode;
    
    [ObservableProperty]
    private string? _layerCode;
    
    [ObservableProperty]
    private string? _roomName;
    
    [ObservableProperty]
    private string? _lockNo;

    [ObservableProperty] private ObservableCollection<OpenRecordDto> _openRecords = [];
    [ObservableProperty] private OpenRecordDto? _selectedRow;
    
    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;

    public OpenLockRecordViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, OpenLockType openType,
        ReaderService readerService, ClientVar clientVar)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _openType = openType;
        _readerService = readerService;
        _clientVar = clientVar;
    }
    
    
    
    /// <summary>
    /// 检查有没权限.
    /// </summary>
    /// <returns>有返回true, 否则返回false</returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Succeeded decides the result, and the errors are shown only when showError is true.
        var powerResult = await _sysPowerServices.GetPower(35);
        if (powerResult.Succeeded) return true;

        if (showError)
            await View.ShowError(powerResult.Errors);

        return false;
    }


    public override async Task Loaded(object? sender, EventArgs e)
    {
        // 检查有没权限.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
        }

        // These fields are cleared whatever the permission check returned.
        BuildingCode = null;
        LayerCode = null;
        RoomName = null;
        LockNo = null;

        OpenRecords.Clear();

        // The list was just cleared, so this always shows the empty-data template.
        EmptyDataTemplateVisibility = OpenRecords.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }
    
    [RelayCommand]
    public async Task ReadOpenData()
    {
        try
        {
            // Set inside the try so that the finally block clears it on every early return and on
            // any exception.
            _clientVar.IsReadingCard = true;

            // A read goes ahead if the current card type code is 10 or the handheld is connected.
            if (_clientVar.CurrCardTypeCode != 10 && _clientVar.HandSimConnected!= true)
            {
                await View.ShowError(L.Text["读取失败,请确认当前卡是专用数据卡或数据采集仪"]);
                return;
            }
            
            Result<LOCK_INFO> lockInfoResult;
            ResultDto<RoomInfo?> roomInfoResult;
            ResultDto<List<OpenRecordDto>> saveRecordResult;
                
            // The loading indicator is disposed when the block is left, including on the early
            // returns inside it.
            using (View.ShowLoading())
            {
                lockInfoResult = await _readerService.LS_ReadDataCard(0,0);
                if (lockInfoResult.Status == 0)
                {
                    await View.ShowError(L.Text["没有查询到开门记录,请确认放在发卡机上的卡是数据专用卡或手持机已连接到电脑, 并且保证其读过锁的数据"]);
                    return;
                }

                // The header codes are padded with spaces, so Building "5" becomes "  5". The rows
                // below are padded with '0' instead, giving "005".
                BuildingCode = lockInfoResult.Data!.Building.PadLeft(3);
                LayerCode = lockInfoResult.Data.Floor.PadLeft(3);
                LockNo = lockInfoResult.Data.RoomNo;

                // A lock record with no room number ends the read before any server call.
                if (LockNo.IsNullOrEmpty())
                {
                    await View.ShowInfo(L.Text["没有查询到开门记录"]);
                    return;
                }

                // 查询锁信息.
                roomInfoResult = await _httpClient.PostAsync<RoomInfo?>($"/Api/RoomInfo/ReadByLockNo/{LockNo}");
                if (!roomInfoResult.Succeeded)
                {
                    await View.ShowError(roomInfoResult.Errors);
                    return;
                }

                // When the server finds no room, the lock number is shown as the room name.
                RoomName = roomInfoResult.Data?.RoomName ?? LockNo;
                
                var openTypes = _openType.Items;
                // Earlier rows are dropped here, before reading, so a failure later in this method
                // leaves the list empty or partly filled.
                OpenRecords.Clear();

                var id = 0;
                // Records are read one at a time until the reader returns Status 0. Id counts them
                // from 1, so three records get Ids 1, 2 and 3.
                while (true)
                {
                    var openDoorRecord = await _readerService.LS_ReadOneOpenDoorRecord();
                    if (openDoorRecord.Status == 0)
                    {
                        break;
                    }

                    id++;
                    // An OpenKind with no match in Items falls back to the localized "undefined"
                    // text. A kind of 3 with no match displays as "3 - " followed by that text.
                    var openTypeName = openTypes.FirstOrDefault(o => o.TypeCode == openDoorRecord.Data.OpenKind)?.TypeName ??
                                       L.Text["未定义"];
                    OpenRecords.Add(new OpenRecordDto()
                    {
                        Id = id,
                        BuildingCode = openDoorRecord.Data.Building.PadLeft(3, '0'),
                        CardCode = openDoorRecord.Data.CardSn,
                        LockNo = openDoorRecord.Data.LockNo,
                        OpenTypeName = $"{openDoorRecord.Data.OpenKind} - {openTypeName}",
                        OpenTime = openDoorRecord.Data.OpenTime,
                        RoomName = RoomName,
                        LayerCode = LayerCode,
                    });
                }

                if (OpenRecords.Count == 0)
                {
                    await View.ShowInfo(L.Text["没有查询到开门记录"]);
                    return;
                }

                // 保存开门记录.
                saveRecordResult = await _httpClient.PostJsonAsync<List<OpenRecordDto>, List<OpenRecordDto>>("/Api/MakeCardRecord/GetOpenLockUser", OpenRecords.ToList());
                if (!saveRecordResult.Succeeded)
                {
                    await View.ShowError(saveRecordResult.Errors);
                    return;
                }

                // Sorted by OpenTime with the newest first. The Ids keep the order in which the
                // records were read from the card.
                OpenRecords.ClearAll().AddRange(saveRecordResult.Data!.OrderByDescending(o => o.OpenTime).ToArray());

                // The empty-data template is recomputed only on this success path. The early
                // returns above leave it as it was.
                EmptyDataTemplateVisibility = OpenRecords.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        finally
        {
            _clientVar.IsReadingCard = false;
        }
    }

    [RelayCommand]
    public async Task Export()
    {
        // The export receives both the grid and the record list.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<OpenLockRecordView>().QueryDataGrid, OpenRecords);
    }

    /// <summary>
    /// 查看该卡号的制卡记录.
    /// </summary>
    [RelayCommand]
    public void ViewMakeCardRecord()
    {
        // Does nothing when no row is selected.
        if(SelectedRow == null) return;

        var view = Ioc.Default.GetRequiredService<MakeCardRecordView>();
        var vm = view.ViewModel.AS<MakeCardRecordViewModel>();
        vm.TitleVisibility = Visibility.Visible;
        // The wide date range leaves the card code as the only narrowing filter in the make-card
        // record view.
        vm.StartDate = "2000-01-01".ToDateTime();
        vm.EndDate = "2080-01-01".ToDateTime();
        vm.CardCode = SelectedRow.CardCode;

        // Opens the record view as a dialog owned by this view's parent view.
        view.ShowDialog(View.ParentView, false, 960, null, null, 768, null, null, true);
    }

    /// <summary>
    /// 按号排序.
    /// </summary>
    [RelayCommand]
    public void SortById()
    {
        var dataGrid = View.AS<OpenLockRecordView>().QueryDataGrid;
        var view = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
        // Existing sort descriptions are replaced, so Id ascending becomes the only sort on the
        // grid's default view.
        view.SortDescriptions.Clear();
        view.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
        view.Refresh();

        // 取消其它列的排序状态
        foreach (var col in dataGrid.Columns)
        {
            col.SortDirection = null;
        }

        // 设置第一列或指定列的排序方向
        if (dataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == "Id") is { } firstColumn)
        {
            firstColumn.SortDirection = ListSortDirection.Ascending;
        }
    }
}
