/*
 * Drives a room list screen: it fetches every room once, filters the cached list locally by room
 * type, building, floor and name, and lets the user check rows before opening a backup-card dialog
 * with the checked rooms. Loaded checks a permission first and only then loads the rooms and the
 * three filter lists. Each filter selection change re-runs QueryRoomInfo, and a building change
 * reloads its floors first. The tri-state IsCheckedAll is kept in step with the per-row ck flags
 * in both directions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;
using ObdaNo.Shared.Views.RoomSetting.RoomInfos;
using Z.ExtensionMethods.VB;
using Furion;
using Furion.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class BackupCardViewModel : UserControlViewModelBase
{
    /// <summary>
    /// HttpClient
    /// </summary>
    private readonly HttpClient httpClient;

    /// <summary>
    /// Used only by HasPower to check whether the user may open this screen.
    /// </summary>
    private readonly SysPowerServices sysPowerServices;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="sysPowerServices"></param>
    public BackupCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;

        // Collections start empty, so the bindings, Clear, Count and the check-all loop work
        // before the first load finishes.
        RoomTypes = [];
        Buildings = [];
        BuildingLayers = [];
        RoomInfos = [];
        // Writes the backing field directly, so no change notification is raised and
        // OnIsCheckedAllChanged does not run.
        _isCheckedAll = false;
    }

    #region 属性
    /// <summary>
    /// 房间类型
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<RoomType> RoomTypes { get; set; }

    /// <summary>
    /// 房间类型
    /// </summary>
    [ObservableProperty]
    public partial RoomType? SelectedRoomType { get; set; }

    /// <summary>
    /// 大楼列表
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<Building> Buildings { get; set; }
    /// <summary>
    /// 大楼
    /// </summary>
    [ObservableProperty]
    public partial Building? SelectedBuilding { get; set; }

    /// <summary>
    /// 楼层列表
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<BuildingLayer> BuildingLayers { get; set; }

    /// <summary>
    /// 楼层
    /// </summary>
    [ObservableProperty]
    public partial BuildingLayer? SelectedBuildingLayer { get; set; }

    /// <summary>
    /// 房间名称
    /// </summary>
    [ObservableProperty]
    public partial string? RoomName { get; set; }

    /// <summary>
    /// 房间信息
    /// </summary>
    [ObservableProperty]
    public partial IEnumerable<RoomInfosDto> RoomInfos { get; set; }

    /// <summary>
    /// 选中的行
    /// </summary>
    [ObservableProperty]
    public partial RoomInfosDto? SelectedRow { get; set; }

    /// <summary>
    /// 全选状态
    /// </summary>
    [ObservableProperty]
    private bool? _isCheckedAll;

    /// <summary>
    /// Set while the room list request is in flight, so overlapping QueryRoomInfo calls from
    /// several filter changes do not send a second request.
    /// </summary>
    private bool _isReadingRoomInfos = false;

    /// <summary>
    /// Raises PropertyChanged by hand instead of using the generated setter, so
    /// OnIsCheckedAllChanged is skipped and the rows' ck flags are not overwritten when the header
    /// state is only being derived from them.
    /// </summary>
    private void SetIsCheckedAll(bool? val)
    {
        if (this._isCheckedAll == val) return;
        this._isCheckedAll = val;

        OnPropertyChanged(nameof(IsCheckedAll));
    }
    #endregion

    #region
    /// <summary>
    /// 行点击
    /// </summary>
    [RelayCommand]
    public void RowClickHandle()
    {
        // With 5 rows, 0 checked gives false, 5 gives true and 3 gives null (indeterminate). An
        // empty list gives false, because the zero test comes first.
        int selectedCount = RoomInfos.Count(r => r.ck);
        if (selectedCount == 0) SetIsCheckedAll(false);
        else if (selectedCount == RoomInfos.Count()) SetIsCheckedAll(true);
        else SetIsCheckedAll(null);
    }
    #endregion

    #region 权限
    /// <summary>
    /// 是否具备该权限
    /// </summary>
    /// <param name="showError"></param>
    /// <returns></returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Asks sysPowerServices for permission 36 with an empty second argument; any failure
        // result counts as no access.
        var res = await sysPowerServices.GetPower(36, "");
        if (res.Succeeded) return true;
        if (showError) await View.ShowError(res.Errors);
        return false;
    }
    #endregion

    #region 事件
    /// <summary>
    /// 加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object? sender, EventArgs e)
    {
        // Without permission, the no-access page is shown and none of the data is loaded.
        if (!await HasPower(true))
        {
            View.ShowNoAccessPage(); return;
        }

        // The room list loads first, then the three filter lists, each of which starts with an
        // "All" entry.
        await QueryRoomInfo();
        await ReadRoomType();
        await ReadBuilding();
        await ReadBuildingLayer();
    }

    /// <summary>
    /// 房间列表
    /// </summary>
    public List<RoomInfosDto>? DbRoomInfos { get; set; }

    /// <summary>
    /// 查询房间信息
    /// </summary>
    /// <returns></returns>
    public async Task QueryRoomInfo()
    {
        // While a fetch is running, the call returns at once without filtering or updating
        // RoomInfos.
        if (_isReadingRoomInfos) { return; }



        IEnumerable<RoomInfosDto> result;

        // 如果DbRoomInfos为空
        if (this.DbRoomInfos is null)
        {
            // 查询
            using var mask = View.ShowLoading("Loading");

            // The flag is set inside the loading mask's scope and cleared on both the success path
            // and the failure path.
            _isReadingRoomInfos = true;

            // Posts a default RoomInfoQueryModel, and all filtering happens below on the client.
            var res = await httpClient.PostJsonAsync<RoomInfoQueryModel, List<RoomInfosDto>>("/Api/RoomInfo/QueryRoomInfo", new RoomInfoQueryModel());
            if (!res.Succeeded)
            {
                // Clears the flag before returning, and DbRoomInfos stays null, so the next call
                // tries the fetch again.
                _isReadingRoomInfos = false;
                await View.ShowError(res.Errors); return;
            }

            // This cache is reused by every later call; only the filters are re-applied.
            this.DbRoomInfos = res.Data;

            _isReadingRoomInfos = false;
        }


        // 根据选择的房间类型筛选房间信息
        result = DbRoomInfos;
        // Id -1 is the "All" placeholder added by the Read methods, so it means no filtering on
        // that field.
        if (this.SelectedRoomType is not null && this.SelectedRoomType.Id != -1)
        {
            result = result.Where(r => r.ri == this.SelectedRoomType.Id);
        }

        // 根据选择的大楼筛选房间信息
        if (this.SelectedBuilding is not null && this.SelectedBuilding.Id != -1)
        {
            // Buildings match on BuildingCode and floors on LayerCode, not on Id.
            result = result.Where(r => r.bc == this.SelectedBuilding.BuildingCode);
        }

        // 根据选择的楼层筛选房间信息
        if (this.SelectedBuildingLayer is not null && this.SelectedBuildingLayer.Id != -1)
        {
            result = result.Where(r => r.lc == this.SelectedBuildingLayer.LayerCode);
        }

        // 根据房间名称筛选房间信息
        result = result.Where(r => r.rn.Contains(RoomName ?? "", StringComparison.OrdinalIgnoreCase));



        // 克隆集合（防止修改的时候影响全局查询的的）
        var arr = result.ToArray();
        // The array is new, but its items are the same objects held in DbRoomInfos, so this clears
        // the checks of the visible rows in the cache too; rows filtered out keep their ck value.
        foreach (var item in arr)
            item.ck = false;

        // Assigning a new sequence raises PropertyChanged, so the grid rebinds to the filtered
        // rows.
        RoomInfos = arr;

        // Matches the cleared ck flags, and going through SetIsCheckedAll avoids re-running the
        // check-all loop.
        SetIsCheckedAll(false);
    }

    /// <summary>
    /// 读取房间类型
    /// </summary>
    /// <returns></returns>
    public async Task ReadRoomType()
    {
        // Rebuilds the list with the Id -1 "All" entry first; if the request fails, only that
        // entry remains.
        RoomTypes.Clear();
        RoomTypes.Add(new RoomType() { Id = -1, TypeCode = "", TypeName = L.Text["全部"] });

        var res = await httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");

        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors); return;
        }

        RoomTypes.AddRange([.. res.Data]);
    }

    /// <summary>
    /// 读取大楼
    /// </summary>
    /// <returns></returns>
    public async Task ReadBuilding()
    {
        // Same pattern as ReadRoomType: the Id -1 "All" entry with an empty BuildingCode, then the
        // server list.
        Buildings.Clear();
        Buildings.Add(new Building() { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });

        var res = await httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");

        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors); return;
        }

        Buildings.AddRange([.. res.Data]);
    }

    /// <summary>
    /// Incremented by each ReadBuildingLayer call, so a reply can be matched to the newest request.
    /// </summary>
    private int _layerRequest;

    /// <summary>
    /// 读取楼层
    /// </summary>
    /// <returns></returns>
    public async Task ReadBuildingLayer()
    {
        // If building A is selected (request 1) and then B (request 2), A's late reply sees 1 != 2
        // and is dropped instead of appending A's floors.
        var request = ++_layerRequest;
        BuildingLayers.Clear();
        BuildingLayers.Add(new BuildingLayer() { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });

        // With no building, or the "All" entry whose BuildingCode is empty, only the floor
        // placeholder is left.
        if (SelectedBuilding is null || SelectedBuilding.BuildingCode.IsNotNullOrEmpty() == false) return;

        // The whole selected Building object is posted as the request body.
        var res = await httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetLayerList", SelectedBuilding!);
        if (request != _layerRequest) return;

        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors); return;
        }

        BuildingLayers.AddRange([.. res.Data]);
    }

    [ObservableProperty]
    public partial bool MakeCardIsEnabled { get; set; } = false;

    /// <summary>
    /// 制卡
    /// </summary>
    [RelayCommand]
    public async Task MakeCard()
    {
        // Only checked rows are used, sorted by ln before being handed to the dialog.
        var selectRows = RoomInfos.Where(r => r.ck).OrderBy(r => r.ln).ToList();
        if (selectRows.Count == 0)
        {
            await View.ShowError(L.Text["至少选择一个房间"]); return;
        }


        // Resolved from the container each time; GetRequiredService throws if the view is not
        // registered.
        var v = Ioc.Default.GetRequiredService<RoomBackupCardView>();
        // Appends the checked rows to the dialog's view model list.
        v.ViewModel.AS<RoomBackupCardViewModel>().UnIssueRoomlList.AddRange([.. selectRows]);
        // Opened as a dialog owned by this view's parent window.
        v.ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    /// <summary>
    /// 状态切换
    /// </summary>
    [RelayCommand]
    public void Toggle() { this.MakeCardIsEnabled = !this.MakeCardIsEnabled; }

    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close() => View.Close();

    #region 绑定事件
    /// <summary>
    /// 选中房间类型变化时触发
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedRoomTypeChanged(RoomType? oldValue, RoomType? newValue)
    {
        // These async void handlers catch exceptions themselves, because an exception escaping
        // async void is not observed by any caller.
        try
        {
            // A null selection does not re-filter.
            if (newValue is null) return;

            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 选中大楼变化时触发
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedBuildingChanged(Building? oldValue, Building? newValue)
    {
        try
        {
            if (newValue is null) return;

            // Floors are reloaded before the rooms are filtered, so the floor list belongs to the
            // new building.
            await ReadBuildingLayer();
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 选中楼层变化时触发
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedBuildingLayerChanged(BuildingLayer? oldValue, BuildingLayer? newValue)
    {
        try
        {
            if (newValue is null) return;

            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 房间名称
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnRoomNameChanged(string? oldValue, string? newValue)
    {
        try
        {
            // There is no null check here; a null or empty name becomes "", which every room name
            // contains.
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// 全选
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    partial void OnIsCheckedAllChanged(bool? oldValue, bool? newValue)
    {
        // Null is the indeterminate state and changes no rows.
        if (newValue == null) return;
        // Runs only when IsCheckedAll goes through the generated setter, for example from the UI,
        // and applies the value to every row currently shown.
        foreach (var item in this.RoomInfos)
        {
            item.ck = newValue.Value;
        }
    }
    #endregion
}
