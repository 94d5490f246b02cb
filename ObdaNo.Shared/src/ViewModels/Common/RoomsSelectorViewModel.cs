/*
 * Backs a two-list room picker dialog. Room data is fetched once (or supplied through
 * DbRoomInfos), filtered into UnSelectRoomInfos, and rooms are then moved into SelectedRoomInfos,
 * with an optional upper limit. Loaded checks permission, fetches and filters rooms, fills the
 * four filter lists, applies the preselection and may confirm the dialog on its own. After that,
 * every change to a filter selection or to RoomName re-runs QueryRoomInfo against the cached data.
 * Rooms moved back to the left go to their original fetched position, which _roomIndexes records.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Common;

public partial class RoomsSelectorViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    #region Constructors
    /// <summary>
    /// Sets every collection to an empty instance so bindings and LINQ calls never see null. Only
    /// the empty/clean filter and MustSelectRoom are on by default; MaxSelect starts at 0, which
    /// means no limit.
    /// </summary>
    public RoomsSelectorViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, RoomRemark roomRemark)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _systemConfigService = systemConfigService;
        _roomRemark = roomRemark;
        RoomTypes = new ObservableCollection<RoomType>();
        Buildings = new ObservableCollection<Building>();
        BuildingLayers = new ObservableCollection<BuildingLayer>();
        Remarks = new ObservableCollection<SysType>();
        UnSelectRoomInfos = new ObservableCollection<RoomInfosDto>();
        SelectedRoomInfos = new ObservableCollection<RoomInfosDto>();
        MustSelectRoom = true;
        ShowEmptyCleanRoomOnly = true;
        // Stays empty until the first QueryRoomInfo fills it.
        _roomIndexes = new();
    }
    #endregion

    #region Fields
    private HttpClient _httpClient;
    private SysPowerServices _sysPowerServices;
    private SystemConfigService _systemConfigService;
    private RoomRemark _roomRemark;
    /// <summary>
    /// Re-entrancy guard for the room fetch. While it is set, QueryRoomInfo returns at once without
    /// filtering.
    /// </summary>
    private bool _isReadingRoomInfos;
    /// <summary>
    /// Maps each room's rn to its position in DbRoomInfos. InsertUnSelectRoomInfo uses it to
    /// restore the fetched order.
    /// </summary>
    private readonly Dictionary<string, int> _roomIndexes;
    #endregion

    #region Properties
    [ObservableProperty]
    private ObservableCollection<RoomType> roomTypes;
    [ObservableProperty]
    private RoomType selectedRoomType;
    [ObservableProperty]
    private ObservableCollection<Building> buildings;
    [ObservableProperty]
    private Building selectedBuilding;
    [ObservableProperty]
    private ObservableCollection<BuildingLayer> buildingLayers;
    [ObservableProperty]
    private BuildingLayer selectedBuildingLayer;
    [ObservableProperty]
    private ObservableCollection<SysType> remarks;
    [ObservableProperty]
    private SysType selectedRemark;
    [ObservableProperty]
    private string roomName;

    /// <summary>
    /// Writes the backing field directly rather than the generated property. As a result, neither
    /// OnRoomNameChanged nor PropertyChanged fires, and no re-query happens; this suits setting a
    /// name before Loaded runs.
    /// </summary>
    public void SetRoomName(string roomName)
    {
        this.roomName = roomName;
    }

    /// <summary>
    /// 数据库的房间数据
    /// </summary>
    public IEnumerable<RoomInfosDto> DbRoomInfos { get; set; }
    /// <summary>
    /// 默认选择的房间
    /// </summary>
    public IEnumerable<RoomInfosDto> DefaultSelectedRooms { get; set; }
    /// <summary>
    /// 要排除的房间
    /// </summary>
    public IEnumerable<RoomInfosDto> ExceptRooms { get; set; }
    [ObservableProperty]
    private ObservableCollection<RoomInfosDto> unSelectRoomInfos;

    [ObservableProperty]
    private RoomInfosDto selectedUnSelectRoomInfo;

    [ObservableProperty]
    private ObservableCollection<RoomInfosDto> selectedRoomInfos;

    [ObservableProperty]
    private RoomInfosDto selectedSelectedRoomInfo;

    public bool MustSelectRoom { get; set; }
    /// <summary>
    /// A value of zero or less disables every limit check in the move commands and in Ok.
    /// </summary>
    public int MaxSelect { get; set; }
    public bool ShowAllLockTypeRoom { get; set; }
    /// <summary>
    /// Takes priority over ShowCanPlanOrderOnly and the repairing, cleaning and unfull flags;
    /// ShowAllLockTypeRoom overrides all of them.
    /// </summary>
    public bool ShowEmptyCleanRoomOnly { get; set; }
    public bool ShowRepairingRoom { get; set; }
    public bool ShowCleaningRoom { get; set; }
    public bool ShowUnFullRoom { get; set; }
    public bool ShowCanPlanOrderOnly { get; set; }
    public SystemConfig SystemConfig { get; set; }
    #endregion

    /// <summary>UI加载时运行</summary>
    public override async Task Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // The loading overlay is disposed when the method returns, including the early return on
        // missing permission.
        using var loading = View.ShowLoading();
        if (await HasPower() == false)
        {
            View.ShowNoAccessPage();
            return;
        }
        // Rooms are queried before the filter lists are filled, and the preselection is applied
        // after the query, because InitDefaultSelectedRooms takes rooms out of the freshly
        // filtered UnSelectRoomInfos.
        await QueryRoomInfo();
        await ReadRoomType();
        await ReadBuilding();
        await ReadBuildingLayer();
        await ReadRemark();
        InitDefaultSelectedRooms();
        AutoAdd();
    }

    /// <summary>
    /// Confirms the dialog when a typed name narrows the list to one room and nothing is selected
    /// yet. For example, with RoomName "101" and only "1010" left after filtering, 1010 is selected
    /// and the dialog closes with a true result.
    /// </summary>
    public void AutoAdd()
    {
        if (RoomName.IsNotNullOrEmpty() && UnSelectRoomInfos.Count == 1 && SelectedRoomInfos.Count == 0
            && UnSelectRoomInfos[0].rn!.Contains(RoomName, StringComparison.OrdinalIgnoreCase))
        {
            SelectedRoomInfos.Add(UnSelectRoomInfos[0]);
            UnSelectRoomInfos.Clear();
            ((System.Windows.Window)View).DialogResult = true;
        }
    }

    /// <summary>
    /// Matching is by rn. A default room already removed by the filters or by ExceptRooms is
    /// silently skipped.
    /// </summary>
    public void InitDefaultSelectedRooms()
    {
        if (DefaultSelectedRooms is null)
        {
            return;
        }
        foreach (var selectedRoomInfo in DefaultSelectedRooms)
        {
            var room = UnSelectRoomInfos.FirstOrDefault(r => r.rn == selectedRoomInfo.rn);
            if (room is not null)
            {
                UnSelectRoomInfos.Remove(room);
                SelectedRoomInfos.Add(room);
            }
        }
    }

    /// <summary>检查是否有权限</summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Failure is reported to the caller through the returned false; with showError set, the
        // errors are also shown.
        ResultDto result = await _sysPowerServices.GetPower(11, "");
        if (result.Succeeded)
        {
            return true;
        }
        if (showError)
        {
            await View.ShowError(result.Errors, "Error");
        }
        return false;
    }

    /// <summary>
    /// Only reports a denial; nothing is returned or thrown, so OnSelectedBuildingChanged goes on
    /// to load layers and rooms either way.
    /// </summary>
    private async Task CheckBuildingPower(string buildingCode)
    {
        ResultDto result = await _sysPowerServices.GetBuildingPower(buildingCode, "");
        if (result.Succeeded)
        {
            return;
        }
        await View.ShowError(result.Errors, "Error");
    }

    public async Task QueryRoomInfo()
    {
        if (_isReadingRoomInfos)
        {
            return;
        }
        // The HTTP fetch happens only when no data was supplied and none is cached yet. Later
        // calls reuse DbRoomInfos and only re-run the filters.
        if (DbRoomInfos is null)
        {
            _isReadingRoomInfos = true;
            using (View.ShowLoading())
            {
                // The configuration is loaded once and reused, to decide whether the server should
                // apply building permissions.
                SystemConfig ??= await _systemConfigService.GetConfigAsync();
                var result = await _httpClient.PostJsonAsync<RoomInfoQueryModel, List<RoomInfosDto>>("/Api/RoomInfo/QueryRoomInfo", new RoomInfoQueryModel { CheckBuildingPower = SystemConfig.EnableBuildingPowerOnGuestCard });
                if (!result.Succeeded)
                {
                    // The guard is cleared before returning so that a later call can retry the
                    // fetch.
                    _isReadingRoomInfos = false;
                    await View.ShowError(result.Errors, "Error");
                    return;
                }
                DbRoomInfos = result.Data;
                _isReadingRoomInfos = false;
            }
        }

        // Built only once, from the first data set. If rn values repeat, the later position
        // overwrites the earlier one, and a null rn would make the dictionary throw.
        if (_roomIndexes.Count == 0)
        {
            int index = 0;
            foreach (var room in DbRoomInfos)
            {
                _roomIndexes[room.rn!] = index;
                index++;
            }
        }

        var data = DbRoomInfos as IEnumerable<RoomInfosDto>;
        // Each Where narrows the previous result, so all active conditions must hold together.
        // Nothing is evaluated until AddRangeX enumerates the query.
        if (!ShowAllLockTypeRoom)
        {
            if (ShowEmptyCleanRoomOnly)
            {
                data = data.Where(r => r.sc == 0);
            }
            else if (ShowCanPlanOrderOnly)
            {
                data = data.Where(r => r.sc <= 3 && r.pc is null);
            }
            else
            {
                if (ShowRepairingRoom)
                {
                    data = data.Where(r => r.sc == 2);//维修中
                }
                else
                {
                    data = data.Where(r => r.sc != 2);
                }
                if (ShowCleaningRoom)
                {
                    data = data.Where(r => r.sc == 3);//清洁中的
                }
                else
                {
                    data = data.Where(r => r.sc != 3);
                }
                if (ShowUnFullRoom)
                {
                    data = data.Where(r => r.cc < r.mc);//显示未满房的
                }
            }
            // The lt and ig restriction applies whatever status flag was chosen, but is skipped
            // when ShowAllLockTypeRoom is set.
            data = data.Where(r => r.lt is 1 or 2 && r.ig == false);
        }

        // An Id of -1 marks the "all" entry that the Read methods insert first, so choosing it
        // applies no filter. The same holds for the building, the layer and TypeCode -1 for
        // remarks.
        if (SelectedRoomType is not null && SelectedRoomType.Id != -1)
        {
            data = data.Where(r => r.ri == SelectedRoomType.Id);
        }
        if (SelectedBuilding is not null && SelectedBuilding.Id != -1)
        {
            data = data.Where(r => r.bc == SelectedBuilding.BuildingCode);
        }
        if (SelectedBuildingLayer is not null && SelectedBuildingLayer.Id != -1)
        {
            data = data.Where(r => r.lc == SelectedBuildingLayer.LayerCode);
        }
        if (SelectedRemark is not null && SelectedRemark.TypeCode != -1)
        {
            data = data.Where(room => room.r != null && room.r.Contains(SelectedRemark.TypeName, StringComparison.OrdinalIgnoreCase));
        }
        // A null RoomName becomes an empty string, which every rn contains, so no name filter
        // applies.
        data = data.Where(r => r.rn.Contains(RoomName ?? "", StringComparison.OrdinalIgnoreCase));
        // Rooms already on the right are excluded, so a re-query never shows a room in both lists.
        // Each lambda captures its own loop variable.
        foreach (var selectedRoomInfo in SelectedRoomInfos)
        {
            data = data.Where(r => r.rn != selectedRoomInfo.rn);
        }
        if (ExceptRooms is not null)
        {
            foreach (var exceptRoom in ExceptRooms)
            {
                data = data.Where(r => r.rn != exceptRoom.rn);
            }
        }
        UnSelectRoomInfos.ClearAll().AddRangeX(data);
    }

    /// <summary>
    /// Scans for the first room whose original index is larger and inserts before it. For example,
    /// with indexes A=0, B=1, C=2 and the list [A, C], inserting B stops at C (2 &gt; 1) and gives
    /// [A, B, C]. Rooms without an index are appended. No filters are applied here, so a returned
    /// room shows until the next QueryRoomInfo.
    /// </summary>
    private void InsertUnSelectRoomInfo(RoomInfosDto room)
    {
        if (!_roomIndexes.TryGetValue(room.rn!, out var index))
        {
            UnSelectRoomInfos.Add(room);
            return;
        }

        for (int i = 0; i < UnSelectRoomInfos.Count; i++)
        {
            if (_roomIndexes.TryGetValue(UnSelectRoomInfos[i].rn!, out var existingIndex) && existingIndex > index)
            {
                UnSelectRoomInfos.Insert(i, room);
                return;
            }
        }

        UnSelectRoomInfos.Add(room);
    }

    public async Task ReadRoomType()
    {
        RoomTypes.Clear();
        // The "all" entry goes in before the request, so after a failure the list still holds it
        // alone.
        RoomTypes.Add(new RoomType { Id = -1, TypeCode = "", TypeName = L.Text["全部"] });
        ResultDto<List<RoomType>> result = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        RoomTypes.AddRange(result.Data.ToArray());
    }

    public async Task ReadBuilding()
    {
        Buildings.Clear();
        Buildings.Add(new Building { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });
        ResultDto<List<Building>> result = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        Buildings.AddRange(result.Data.ToArray());
    }

    /// <summary>
    /// Request counter that lets only the most recent ReadBuildingLayer call write its result.
    /// </summary>
    private int _layerRequest;

    public async Task ReadBuildingLayer()
    {
        var request = ++_layerRequest;
        BuildingLayers.Clear();
        BuildingLayers.Add(new BuildingLayer { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });
        if (SelectedBuilding is not null && SelectedBuilding.BuildingCode.IsNotNullOrEmpty() == true)
        {
            var result = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetLayerList", SelectedBuilding);
            // If the building changed while this request was pending, the counter has moved on and
            // this stale response is dropped. For example, request 1 returning after request 2
            // started sees 1 != 2 and leaves the list alone.
            if (request != _layerRequest) return;
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
            }
            else
            {
                BuildingLayers.AddRange(result.Data.ToArray());
            }
        }
    }

    /// <summary>
    /// Fills the list synchronously from the injected RoomRemark. The completed task only fits the
    /// awaited sequence in Loaded.
    /// </summary>
    public Task ReadRemark()
    {
        Remarks.Clear();
        // This placeholder, with TypeCode -1, stands for no remark filter.
        Remarks.Add(new SysType
        {
            TypeCode = -1,
            TypeName = ""
        });
        Remarks.AddRangeX(_roomRemark.Items);
        return Task.CompletedTask;
    }

    [RelayCommand]
    public async Task MoveAllRoomToRight()
    {
        if (UnSelectRoomInfos.Count == 0)
        {
            return;
        }
        // The check is all or nothing. With MaxSelect 5, 3 selected and 3 available, 6 > 5
        // triggers the warning and nothing moves.
        if (MaxSelect > 0 && SelectedRoomInfos.Count + UnSelectRoomInfos.Count > MaxSelect)
        {
            await View.ShowWarning(L.Text["选择的房间数量已超最大值:{0}", MaxSelect], "Warning");
            return;
        }
        SelectedRoomInfos.AddRange(UnSelectRoomInfos.ToArray());
        UnSelectRoomInfos.Clear();
    }

    [RelayCommand]
    public async Task MouseDoubleClickMoveRoomToRight()
    {
        if (SelectedUnSelectRoomInfo is null)
        {
            return;
        }
        if (MaxSelect > 0 && SelectedRoomInfos.Count + 1 > MaxSelect)
        {
            await View.ShowWarning(L.Text["选择的房间数量已超最大值:{0}", MaxSelect], "Warning");
            return;
        }
        // The room is looked up again by rn in the unselected list, and only a room found there is
        // moved.
        var room = UnSelectRoomInfos.FirstOrDefault(r => r.rn == SelectedUnSelectRoomInfo.rn);
        if (room != null)
        {
            SelectedRoomInfos.Add(room);
            UnSelectRoomInfos.Remove(room);
        }
    }

    [RelayCommand]
    public async Task MoveRoomToRight(string roomName)
    {
        // The limit is checked before the room is looked up, so the warning can appear even when
        // roomName matches nothing on the left.
        if (MaxSelect > 0 && SelectedRoomInfos.Count + 1 > MaxSelect)
        {
            await View.ShowWarning(L.Text["选择的房间数量已超最大值:{0}", MaxSelect], "Warning");
            return;
        }
        var room = UnSelectRoomInfos.FirstOrDefault(r => r.rn == roomName);
        if (room != null)
        {
            SelectedRoomInfos.Add(room);
            UnSelectRoomInfos.Remove(room);
        }
    }

    [RelayCommand]
    public void MoveAllRoomToLeft()
    {
        if (SelectedRoomInfos.Count == 0)
        {
            return;
        }
        // Takes a snapshot before clearing, so each room can be re-inserted in its original order
        // after the right list is emptied.
        var rooms = SelectedRoomInfos.ToArray();
        SelectedRoomInfos.Clear();
        foreach (var room in rooms)
        {
            InsertUnSelectRoomInfo(room);
        }
    }

    [RelayCommand]
    public void MouseDoubleClickMoveRoomToLeft()
    {
        if (SelectedSelectedRoomInfo is null)
        {
            return;
        }
        var room = SelectedRoomInfos.FirstOrDefault(r => r.rn == SelectedSelectedRoomInfo.rn);
        if (room != null)
        {
            SelectedRoomInfos.Remove(room);
            InsertUnSelectRoomInfo(room);
        }
    }

    [RelayCommand]
    public void MoveRoomToLeft(string roomName)
    {
        var room = SelectedRoomInfos.FirstOrDefault(r => r.rn == roomName);
        if (room != null)
        {
            SelectedRoomInfos.Remove(room);
            InsertUnSelectRoomInfo(room);
        }
    }

    [RelayCommand]
    public async Task Ok()
    {
        // The limit is checked again here, because DefaultSelectedRooms can put more rooms on the
        // right than MaxSelect allows.
        if (MustSelectRoom && SelectedRoomInfos.Count == 0)
        {
            await View.ShowInfo(
            L.Text["至少需要选择一个房间"], "Information");
            return;
        }
        if (MaxSelect > 0 && SelectedRoomInfos.Count > MaxSelect)
        {
            await View.ShowWarning(L.Text["选择的房间数量已超最大值:{0}", MaxSelect], "Warning");
            return;
        }
        ((System.Windows.Window)View).DialogResult = true;
    }

    /// <summary>
    /// Closing without setting DialogResult makes a WPF ShowDialog call return false.
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        ((System.Windows.Window)View).Close();
    }

    #region Events
    /// <summary>
    /// These handlers are async void, so each catches its own exceptions and shows them instead of
    /// letting them escape to the dispatcher. A null selection skips the re-query.
    /// </summary>
    async partial void OnSelectedRoomTypeChanged(RoomType oldValue, RoomType newValue)
    {
        try
        {
            if (newValue is null)
            {
                return;
            }
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    /// <summary>
    /// Layers are reloaded before rooms are queried, because the layer list depends on the newly
    /// selected building.
    /// </summary>
    async partial void OnSelectedBuildingChanged(Building oldValue, Building newValue)
    {
        try
        {
            if (newValue is null)
            {
                return;
            }
            if (newValue.BuildingCode.IsNotNullOrEmpty())
            {
                await CheckBuildingPower(newValue.BuildingCode);
            }
            await ReadBuildingLayer();
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    async partial void OnSelectedBuildingLayerChanged(BuildingLayer oldValue, BuildingLayer newValue)
    {
        try
        {
            if (newValue is null)
            {
                return;
            }
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    async partial void OnSelectedRemarkChanged(SysType oldValue, SysType newValue)
    {
        try
        {
            if (newValue is null)
            {
                return;
            }
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    /// <summary>
    /// Has no null check, because QueryRoomInfo treats a null RoomName as an empty filter.
    /// </summary>
    async partial void OnRoomNameChanged(string oldValue, string newValue)
    {
        try
        {
            await QueryRoomInfo();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }
    #endregion
}
