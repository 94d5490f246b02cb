/*
 * Backs a WPF room list screen with filter lists, a checkable result grid and commands that act on
 * the selection. Loading checks access, reads and caches the system config, queries rooms, fills
 * the room type, building and layer lists, then reads the card and handset permissions. Changing
 * any filter or the room name runs the query again, and a building change reloads its layers
 * first. Each row's ck flag and the three-state IsCheckedAll header are kept in step in both
 * directions. Most commands check access, open a modal dialog or post to the API, then query
 * again; the card and handset commands rely on flags that GetButtonPower sets during Loaded.
 */
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared.Services;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.RoomSetting.RoomInfos;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Helpers;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using DataGrid = System.Windows.Controls.DataGrid;

namespace ObdaNo.Shared.ViewModels.RoomSetting;
public partial class RoomInfoViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    /// <summary>
    /// Used only in Loaded to fetch the config once; the result is kept in _systemConfig.
    /// </summary>
    private SystemConfigService _systemConfigService;
    private readonly ISharedService _commonService;

    /// <summary>
    /// Index 0 is always an "all" entry with Id -1 and an empty code, added by ReadRoomType before
    /// the server list.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<RoomType> _roomTypes;
    [ObservableProperty] //当用作属性的时候要改成ObservableProperty,不然页面绑定属性不会实时通知改变
    private RoomType _selectedRoomType;

    /// <summary>
    /// Filled by ReadBuilding with an "all" entry (Id -1, empty BuildingCode) first.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Building> _buildings;
    [ObservableProperty]
    private Building _selectedBuilding;


    /// <summary>
    /// Always starts with an "all" entry, and holds server layers only when a building with a
    /// non-empty code is selected.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BuildingLayer> _buildingLayers;
    [ObservableProperty]
    private BuildingLayer _selectedBuildingLayer;

    [ObservableProperty]
    private string _roomName;

    /// <summary>
    /// A plain List, so the grid only sees a new result when the whole list is assigned, as
    /// QueryRoomInfo does.
    /// </summary>
    [ObservableProperty]
    private List<RoomInfosDto> _roomInfos;

    [ObservableProperty]
    private RoomInfosDto _selectedRow;

    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility;

    [ObservableProperty]
    private Visibility _roomPriceVisibility;

    [ObservableProperty]
    private string _issuingHotelGateLockDesc = string.Empty;

    /// <summary>
    /// Cached for the life of this view model, so later Loaded calls reuse the first config read.
    /// </summary>
    private SystemConfig _systemConfig;

    /// <summary>
    /// true means every row is checked, false means none, and null means some; only true or false
    /// set through the property is pushed down to the rows.
    /// </summary>
    [ObservableProperty]
    private bool? _isCheckedAll = false;

    /// <summary>
    /// One query model is reused; QueryRoomInfo overwrites every filter field before each post.
    /// </summary>
    private readonly RoomInfoQueryModel _queryRoomInfoModel;

    /// <summary>
    /// Writes the backing field directly, so the UI is notified but OnIsCheckedAllChanged does not
    /// run and row ck values stay as they are; this lets the header follow the rows without the
    /// header then rewriting them.
    /// </summary>
    private void SetIsCheckedAll(bool? val)
    {
        if (_isCheckedAll != val)
        {
            _isCheckedAll = val;
            OnPropertyChanged(nameof(IsCheckedAll));
        }
    }

    [RelayCommand]
    public void RowClickHandle()
    {
        // Derives the header from the rows, e.g. 0 of 5 checked gives false, 5 of 5 gives true and
        // 2 of 5 gives null; an empty list matches the first branch and gives false.
        int selectedItemsCount = RoomInfos.Count(r => r.ck);
        if (selectedItemsCount == 0)
        {
            SetIsCheckedAll(false);
        }
        else if (selectedItemsCount == RoomInfos.Count)
        {
            SetIsCheckedAll(true);
        }
        else
        {
            SetIsCheckedAll(null);
        }
    }
    /// <summary>
    /// Runs only when IsCheckedAll is set through the generated property, such as from the header
    /// binding or from DownLoadHandSime.
    /// </summary>
    partial void OnIsCheckedAllChanged(bool? oldValue, bool? newValue)
    {
        // 当CheckBox的状态发生变化时，更新所有行的状态
        if (newValue == null)
        {
            // null comes from a partial selection, so leaving the rows untouched keeps the user's
            // mix.
            return;
        }
        foreach (var item in RoomInfos)
        {
            item.ck = newValue.Value;
        }
    }

    public RoomInfoViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ISharedService commonService)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _systemConfigService = systemConfigService;
        _commonService = commonService;

        RoomTypes = new ObservableCollection<RoomType>();
        Buildings = new ObservableCollection<Building>();
        BuildingLayers = new ObservableCollection<BuildingLayer>();
        // Starts empty so commands that count or filter RoomInfos work before the first query
        // returns.
        RoomInfos = new List<RoomInfosDto>();
        // Stays hidden until a query returns zero rows.
        EmptyDataTemplateVisibility = Visibility.Hidden;
        _queryRoomInfoModel = new RoomInfoQueryModel();
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // The error is shown inside HasPower before the no-access page replaces the content, and
        // nothing else is loaded.
        if (!await HasPower(true)) { View.ShowNoAccessPage(); return; }

        if (_systemConfig == null) { _systemConfig = await _systemConfigService.GetConfigAsync(); }

        // A null run mode is treated like the two hotel modes.
        if (_systemConfig.AppRunMode is null or AppRunMode.HotelMode or AppRunMode.HotelLongRentHouse) { IssuingHotelGateLockDesc = "Hotel"; }
        else { IssuingHotelGateLockDesc = "School"; }

        // Only HotelMode shows prices; HotelLongRentHouse and a null mode hide them.
        RoomPriceVisibility = _systemConfig.AppRunMode == AppRunMode.HotelMode
            ? Visibility.Visible
            : Visibility.Hidden;
        // Rooms are queried before the filter lists exist, so this first query uses whatever
        // selections are current, which are null on a first load.
        await QueryRoomInfo();
        await ReadRoomType();
        await ReadBuilding();
        await ReadBuildingLayer();
        await GetButtonPower();
    }

    /// <summary>
    /// 检查权限
    /// </summary>
    /// <param name="showError"></param>
    /// <returns></returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Succeeded alone decides access; on failure the server errors are shown only when
        // showError is true.
        var res = await _sysPowerServices.GetPower(11, "");
        if (res.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(res.Errors);
        }
        return false;
    }

    #region 连接手机和房卡
    /// <summary>
    /// 下载到手机权限
    /// </summary>
    [ObservableProperty]
    private bool _downToHandSetPower;

    /// <summary>
    /// 制作房卡权限
    /// </summary>
    [ObservableProperty]
    private bool _issueInstallCardPower;

    /// <summary>
    /// 制作备用卡权限
    /// </summary>
    [ObservableProperty]
    private bool _issueBackupCardPower;

    /// <summary>
    /// 获取用户是否有权限
    /// </summary>
    /// <returns></returns>
    private async Task GetButtonPower()
    {
        // Each check is awaited in turn; until all finish, the flags stay false and the card and
        // handset commands return without a message.
        DownToHandSetPower = await _sysPowerServices.CheckPower(SysFunctionsConsts.下载房间信息到手持机, "");

        IssueInstallCardPower = await _sysPowerServices.CheckPower(SysFunctionsConsts.房间设置卡, "");

        IssueBackupCardPower = await _sysPowerServices.CheckPower(SysFunctionsConsts.后备宾客卡, "");
    }
    #endregion

    #region 查询数据
    /// <summary>
    /// 查询房间信息
    /// </summary>
    /// <param name="queryType">首次查询默认0， 0 是查最新的，1是加载更多</param>
    /// <returns></returns>
    public async Task QueryRoomInfo(QueryType queryType = QueryType.First)
    {
        // The loading indicator is disposed when the method ends, including the early return after
        // an error.
        using var loading = View.ShowLoading("Loading");
        {
            if (queryType == QueryType.First)
            {
                // Only a first query resets the header; other query types keep it. The field is
                // set directly because the rows are replaced below anyway.
                SetIsCheckedAll(false);
            }

            // A null selection sends null, while the "all" entry sends its Id -1 or empty code.
            _queryRoomInfoModel.RoomTypeId = SelectedRoomType?.Id;
            _queryRoomInfoModel.BuildingCode = SelectedBuilding?.BuildingCode;
            _queryRoomInfoModel.LayerCode = SelectedBuildingLayer?.LayerCode;
            _queryRoomInfoModel.RoomName = RoomName;
            _queryRoomInfoModel.QueryType = queryType;

            var res = await _httpClient.PostJsonAsync<RoomInfoQueryModel, List<RoomInfosDto>>("/Api/RoomInfo/QueryRoomInfo", _queryRoomInfoModel);
            if (!res.Succeeded)
            {
                await View.ShowError(res.Errors);
                return;
            }

            // Assigning a new list notifies the grid; the previous rows and their check marks are
            // dropped.
            RoomInfos = res.Data;

            // 显示没有记录的视图
            EmptyDataTemplateVisibility = RoomInfos.Count > 0 ? Visibility.Hidden : Visibility.Visible;
        }
    }

    #endregion

    #region 房间类型
    public async Task ReadRoomType()
    {
        // The "all" entry is added before the request, so on failure the list holds just that
        // entry.
        RoomTypes.Clear();
        RoomTypes.Add(new RoomType { Id = -1, TypeCode = "", TypeName = L.Text["全部"] });

        var res = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");

        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors);
            return;
        }
        RoomTypes.AddRange(res.Data.ToArray());
    }
    #endregion

    #region 楼栋
    public async Task ReadBuilding()
    {
        // Same pattern as ReadRoomType: cleared, "all" entry first, server list appended only on
        // success.
        Buildings.Clear();
        Buildings.Add(new Building { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });

        var res = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");

        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors);
            return;
        }
        Buildings.AddRange(res.Data.ToArray());
    }
    #endregion

    #region 楼层
    /// <summary>
    /// Counts ReadBuildingLayer calls so that a reply to an older call can be recognised and
    /// dropped.
    /// </summary>
    private int _layerRequest;

    public async Task ReadBuildingLayer()
    {
        // Each call takes a new number before it awaits, e.g. calls 1 and 2 start, call 1's reply
        // arrives after call 2 started, so 1 != 2 and that reply is dropped.
        var request = ++_layerRequest;
        BuildingLayers.Clear();
        BuildingLayers.Add(new BuildingLayer { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });

        // A null building or the "all" entry with its empty code skips the request and leaves only
        // the "all" layer.
        if (SelectedBuilding?.BuildingCode.IsNotNullOrEmpty() ?? false)
        {
            var res = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetAllLayerList", SelectedBuilding);
            // Checked before the error branch too, so an outdated failure shows no error.
            if (request != _layerRequest) return;
            if (!res.Succeeded)
            {
                await View.ShowError(res.Errors);
                return;
            }
            BuildingLayers.AddRange(res.Data.ToArray());
        }
    }
    #endregion

    #region 新增房间
    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        // ReadPage lets the create dialog refresh this list while it is still open; the query
        // after ShowDialog returns refreshes it once more.
        var view = Ioc.Default.GetRequiredService<CreateView>();
        //附加新增后，刷新数据
        ((CreateViewModel)view.ViewModel).ReadPage = QueryRoomInfo;

        view.ShowDialog(View.ParentView);

        await QueryRoomInfo();
    }
    #endregion

    #region 批量新增房间
    [RelayCommand]
    public async Task BatchCreate()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        Ioc.Default.GetRequiredService<BatchCreateView>().ShowDialog(View.ParentView);

        await QueryRoomInfo();
    }
    #endregion

    #region 添加子房间
    [RelayCommand]
    public async Task AddSubRoom()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        // Actions on a single room use SelectedRow, the focused grid row, not the ck check marks.
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要新增套间的记录"]);
            return;
        }

        // The server's message is shown before the list is queried again.
        var res = await _httpClient.PostJsonAsync<RoomInfosDto, RoomInfo>("/Api/RoomInfo/AddSubRoom", SelectedRow);
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors);
            return;
        }

        await View.ShowInfo(res.Message);

        await QueryRoomInfo();
    }
    #endregion

    #region 修改
    [RelayCommand]
    public async Task Update()
    {
        // Here the selection is checked before access, so a missing row is reported without a
        // permission request.
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }

        if (!await HasPower(true)) { return; }; //统一验证权限

        // The Id is set before the dialog opens so the dialog knows which room to edit.
        var view = Ioc.Default.GetRequiredService<UpdateView>();
        ((UpdateViewModel)view.ViewModel).Id = SelectedRow.Id;

        view.ShowDialog(View.ParentView);

        await QueryRoomInfo();
    }
    #endregion

    #region 批量修改
    [RelayCommand]
    public async Task BatchUpdate()
    {
        // Batch actions use the checked rows, not SelectedRow.
        var updateList = RoomInfos.Where(r => r.ck).ToList();
        if (updateList.Count == 0)
        {
            await View.ShowInfo(L.Text["请勾选要更新的记录"]);
            return;
        }

        if (!await HasPower(true)) { return; }; //统一验证权限

        var view = Ioc.Default.GetRequiredService<BatchUpdateView>();
        ((BatchUpdateViewModel)view.ViewModel).BatchUpdateRoomInfoDto.UpdateIds = updateList.Select(r => r.Id).ToArray();

        view.ShowDialog(View.ParentView); //模拟阻塞

        await QueryRoomInfo();
    }
    #endregion

    #region 删除
    [RelayCommand]
    public async Task Delete()
    {
        var delList = RoomInfos.Where(r => r.ck).ToList();
        if (delList.Count == 0)
        {
            await View.ShowInfo(L.Text["请勾选要删除的记录"]);
            return;
        }

        // The user confirms before the permission request is made.
        var result = await View.ShowConfirm(L.Text["真的要删除所选的记录吗？"]);
        if (result != DialogResult.Yes)
        {
            return;
        }

        if (!await HasPower(true)) { return; }; //统一验证权限

        // The indicator stays up through the delete, the query that follows and the final message,
        // because it is disposed only at method exit.
        using var loading = View.ShowLoading("Loading");
        var res = await _httpClient.PostJsonAsync<List<RoomInfosDto>, string>("/Api/RoomInfo/DeleteSelect", delList);
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors);
            return;
        }

        // The list is queried again before the message, so the grid already shows the result
        // behind it.
        await QueryRoomInfo();

        await View.ShowInfo(res.Message);
    }
    #endregion

    #region 复制房间
    [RelayCommand]
    public async Task CopyRoom()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要复制的记录"]);
            return;
        }

        var res = await _httpClient.PostJsonAsync<RoomInfosDto, RoomInfo>("/Api/RoomInfo/CopyRoom", SelectedRow);
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors);
            return;
        }

        await View.ShowInfo(res.Message);

        await QueryRoomInfo();
    }
    #endregion

    #region 复制楼层
    [RelayCommand]
    public async Task CopyLayer()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        var view = Ioc.Default.GetRequiredService<CopyLayerView>();
        view.ShowDialog(View.ParentView);

        // The copy dialog takes no input from this screen, and the list is queried again after it
        // closes.
        await QueryRoomInfo();
    }
    #endregion

    #region 导出ini文件
    [RelayCommand]
    public async Task ExportIni()
    {
        if (!await HasPower(true)) { return; }; //统一验证权限

        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "Ini(*.ini)|*.ini";
        saveFileDialog.Title = "Export Excel";
        saveFileDialog.FileName = "RoomDataExport";

        // Cancelling the save dialog ends the export with nothing written.
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return;
        }

        var _ini = new IniHelper();

        // A first entry keyed by localized text is written into ROOM_DATA before any room.
        _ini["ROOM_DATA"][L.Text["房号"]] = L.Text["门锁号,制作宾客卡时，请输入门锁号"].ToString();

        foreach (var item in RoomInfos)
        {
            // One entry per row currently loaded, checked or not, keyed by rn with the value
            // EreaseLockNoZero returns for ln.
            _ini["ROOM_DATA"][item.rn] = _commonService.EreaseLockNoZero(item.ln);
        }

        // FileMode.Create replaces a file that already exists at the chosen path.
        _ini.Save(saveFileDialog.FileName, FileMode.Create);

        // UseShellExecute opens the saved file in whatever program the shell links to the
        // extension.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = saveFileDialog.FileName,
            UseShellExecute = true
        });
    }
    #endregion       

    #region 下载到手机
    [RelayCommand]
    public async Task DownLoadHandSime()
    {
        // Without the permission read by GetButtonPower the command just returns.
        if (!DownToHandSetPower) { return; }

        //没有选择时的操作
        while (true)
        {
            // Checked rows are read again on each pass, so after the user agrees below the next
            // pass sees the rows that were just checked.
            var downloadList = RoomInfos.Where(r => r.ck).ToList();
            if (downloadList.Count == 0)
            {
                if (await View.ShowConfirm(L.Text["你没有选择一个房间下载到手持机，是否要下载所有房间？"]) == DialogResult.Yes)
                {
                    // Going through the property runs OnIsCheckedAllChanged, which sets ck on
                    // every row before the loop repeats.
                    IsCheckedAll = true;
                    continue;
                }
                return;
            }

            var view = Ioc.Default.GetRequiredService<DownLoadHandSimeView>();
            ((DownLoadHandSimeViewModel)view.ViewModel).DownloadList = downloadList;
            view.ShowDialog(View.ParentView);
            break;
        }
    }
    #endregion

    #region 制作酒店门锁 
    [RelayCommand]
    public void HotelGateInstallCard()
    {
        // This flag also gates building, floor and room card commands; only backup cards use their
        // own flag.
        if (!IssueInstallCardPower) { return; }

        var view = Ioc.Default.GetRequiredService<HotelGateInstallCardView>();
        view.ShowDialog(View.ParentView);
    }
    #endregion

    #region 制作楼栋门卡 
    [RelayCommand]
    public void BuildingGateInstallCard()
    {
        if (!IssueInstallCardPower) { return; }

        var view = Ioc.Default.GetRequiredService<BuildingGateInstallCardView>();
        view.ShowDialog(View.ParentView);
    }
    #endregion

    #region 制作楼层门卡 
    [RelayCommand]
    public void FloorGateInstallCard()
    {
        if (!IssueInstallCardPower) { return; }

        var view = Ioc.Default.GetRequiredService<FloorGateInstallCardView>();
        view.ShowDialog(View.ParentView);
    }
    #endregion

    #region 制作房卡 
    [RelayCommand]
    public async Task RoomInstallCard()
    {
        if (!IssueInstallCardPower) { return; }

        // Checked rooms are sorted by ln before they are handed to the dialog.
        var selectedList = RoomInfos.Where(r => r.ck).OrderBy(r => r.ln).ToList();
        if (selectedList.Count == 0)
        {
            await View.ShowError(L.Text["至少选择一个房间"]);
            return;
        }

        // The rooms are appended to the dialog view model's existing UnIssueRoomlList.
        var view = Ioc.Default.GetRequiredService<RoomInstallCardView>();
        ((RoomInstallCardViewModel)view.ViewModel).UnIssueRoomlList.AddRange(selectedList.ToArray());

        view.ShowDialog(View.ParentView);

    }
    #endregion

    #region 制作备卡
    [RelayCommand]
    public async Task RoomBackupCard()
    {
        // Backup cards use their own permission flag, separate from install cards.
        if (!IssueBackupCardPower) { return; }

        var selectedList = RoomInfos.Where(r => r.ck).OrderBy(r => r.ln).ToList();
        if (selectedList.Count == 0)
        {
            await View.ShowError(L.Text["至少选择一个房间"]);
            return;
        }

        var view = Ioc.Default.GetRequiredService<RoomBackupCardView>();
        ((RoomBackupCardViewModel)view.ViewModel).UnIssueRoomlList.AddRange(selectedList.ToArray());

        view.ShowDialog(View.ParentView);
    }
    #endregion

    #region 打印
    [RelayCommand]
    public async Task Print()
    {
        // An empty list stops here with a message, so neither the report nor Excel gets an empty
        // data set.
        if (RoomInfos.Count == 0)
        {
            await View.ShowInfo(L.Text["暂无数据打印"]);
            return;
        }

        // The report gets the relative rdlc path, the view's RoomInfo grid and the loaded rows.
        var view = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        ((WpfReportViewerViewModel)view.ViewModel).InitReportFromDataGridUseDatas("Reports\\RoomInfos\\RoomInfo.rdlc", ((RoomInfoView)View).RoomInfo, RoomInfos);
        view.ShowDialog(View.ParentView);
    }
    #endregion

    #region 导出Excel
    [RelayCommand]
    public async Task Export()
    {
        if (RoomInfos.Count == 0)
        {
            await View.ShowInfo(L.Text["暂无数据导出"]);
            return;
        }

        // Passes this view model, the view's grid and the loaded rows; the export itself is done
        // by ExcelHelper.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, ((RoomInfoView)View).RoomInfo, RoomInfos);
    }
    #endregion

    #region 关闭
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
    #endregion

    #region 查询
    [RelayCommand]
    public async Task Refresh()
    {
        // Uses the default First query type, which also clears the header check box.
        await QueryRoomInfo();
    }
    #endregion

    #region 监听属性
    /// <summary>
    /// 房间类型变更
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedRoomTypeChanged(RoomType oldValue, RoomType newValue)
    {
        // An exception in an async void method cannot reach any caller, so it is caught here and
        // shown to the user.
        try
        {
            // A null selection does not trigger a query.
            if (newValue == null)
            {
                return;
            }
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 楼栋变更
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedBuildingChanged(Building oldValue, Building newValue)
    {
        try
        {
            if (newValue == null)
            {
                return;
            }
            // Layers are reloaded before the room query so the layer list matches the new
            // building.
            await ReadBuildingLayer();
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 楼层变更
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedBuildingLayerChanged(BuildingLayer oldValue, BuildingLayer newValue)
    {
        try
        {
            if (newValue == null)
            {
                return;
            }
            // The query runs for any non-null layer, including the "all" entry, whose empty
            // LayerCode is sent.
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 房间名
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnRoomNameChanged(string oldValue, string newValue)
    {
        // Runs on every change with no null check, so each new name value starts a query and a
        // cleared name sends null.
        try
        {
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }
    #endregion
}
