/*
 * Backs a room-info form that loads buildings, layers, sub-room letters, remarks, areas and room
 * types over HTTP when the page loads, and keeps a generated room name and room code in step with
 * the chosen values. Changes cascade through the generated property-change handlers. Picking a
 * building reloads its layers. Picking a layer or sub-room letter fetches the layer's max serial
 * and rebuilds RoomName. RoomName derives RoomCode through the shared service, and RoomCode is
 * padded and parsed back into LayerSn. When CuxLockNo is on, name changes stop rewriting the code
 * and RoomCodeIsEnabled follows the flag.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using Domain.Shared.Services;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Others;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

/// <summary>
/// CommonViewModel 视图模型注解。
/// </summary>
public partial class CommonViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private readonly HttpClient _httpClient;

    /// <summary>
    /// 系统备注属性 RoomRemark
    /// </summary>
    private readonly RoomRemark _roomRemark;
    /// <summary>
    /// Cached after the first Loaded call, so later loads reuse it instead of asking
    /// SystemConfigService again.
    /// </summary>
    private SystemConfig _systemConfig;


    /// <summary>
    /// SystemConfigService 属性
    /// </summary>
    private readonly SystemConfigService _systemConfigService;
    private readonly ISharedService _sharedService;


    /// <summary>
    /// 楼栋是否启用属性 bool
    /// </summary>
    [ObservableProperty]
    private bool _buildingsIsEnabled = true;

    /// <summary>
    /// 楼栋列表属性 ObservableCollection<Building>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Building> _buildings = new();

    /// <summary>
    /// 所属楼栋属性 Building
    /// </summary>
    [ObservableProperty]
    private Building _selectedBuilding;

    /// <summary>
    /// Awaited by SetSelectedBuilding; OnSelectedBuildingChanged passes it by reference to
    /// AwaitableCompletionSource for the duration of the layer reload.
    /// </summary>
    private Task SelectedBuildingTask = Task.CompletedTask;

    /// <summary>
    /// 设置所属楼栋Async方法
    /// </summary>
    /// <param name="building">Building 属性</param>
    public async Task SetSelectedBuilding(Building building)
    {
        // Assigning the property runs OnSelectedBuildingChanged synchronously up to its first
        // await. The task awaited next is the one that handler registered. If the value is
        // unchanged or null, no new task is registered and the field's current task is awaited.
        SelectedBuilding = building;
        await SelectedBuildingTask;
    }

    /// <summary>
    /// Counter identifying the latest layer request; each ReadBuildingLayer call takes the next
    /// number.
    /// </summary>
    private int _layerRequest;

    /// <summary>
    /// 读取楼栋层Async方法
    /// </summary>
    /// <param name="building">Building 属性</param>
    public async Task ReadBuildingLayer(Building building)
    {
        var request = ++_layerRequest;
        BuildingLayers.Clear();
        var resultDto =
            await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetAllLayerList",
                building);
        // Drops a stale response. If building A starts request 1 and building B then starts
        // request 2, A's reply arrives with 1 != 2 and is ignored, so B's layers win.
        if (request != _layerRequest) return;
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
            return;
        }

        BuildingLayers.AddRange(resultDto.Data.ToArray());
        // Selecting the first layer (null for an empty list) continues the cascade into the serial
        // lookup and room name.
        await SetSelectedBuildingLayer(BuildingLayers.FirstOrDefault());
    }

    /// <summary>
    /// 楼栋层是否启用属性 bool
    /// </summary>
    [ObservableProperty]
    private bool _buildingLayersIsEnabled = true;

    /// <summary>
    /// 楼栋层列表属性 ObservableCollection<BuildingLayer>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BuildingLayer> _buildingLayers = new();

    /// <summary>
    /// 所在楼栋层属性 BuildingLayer
    /// </summary>
    [ObservableProperty]
    private BuildingLayer _selectedBuildingLayer;

    /// <summary>
    /// Awaited by SetSelectedBuildingLayer; registered through AwaitableCompletionSource by
    /// OnSelectedBuildingLayerChanged.
    /// </summary>
    private Task SelectedBuildingLayerTask = Task.CompletedTask;

    /// <summary>
    /// 设置所在楼栋层Async方法
    /// </summary>
    /// <param name="buildingLayer">BuildingLayer 属性</param>
    public async Task SetSelectedBuildingLayer(BuildingLayer buildingLayer)
    {
        SelectedBuildingLayer = buildingLayer;
        await SelectedBuildingLayerTask;
    }


    /// <summary>
    /// Serial of the room within its layer, used as the last two digits of the generated name and
    /// recomputed from RoomCode by CalcLayerSn.
    /// </summary>
    public short LayerSn { get; set; }

    public async Task GetMaxLayerSn(Building building, BuildingLayer buildingLayer)
    {
        // A null building or layer leaves an empty segment in the route.
        var resultDto =
            await _httpClient.PostAsync<short>($"/Api/RoomInfo/ReadMaxLayerSN/{building?.BuildingCode}/{buildingLayer?.LayerCode}");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
        }
        LayerSn = resultDto.Data;
    }


    /// <summary>
    /// 子房间号是否启用属性 bool
    /// </summary>
    [ObservableProperty]
    private bool _subRoomCodesIsEnabled = true;

    /// <summary>
    /// 子房间号列表属性 ObservableCollection<string>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<string> _subRoomCodes = new();

    /// <summary>
    /// 所在子房间号属性 string
    /// </summary>
    [ObservableProperty]
    private string _selectedSubRoomCode;

    /// <summary>
    /// Awaited by SetSelectedSubRoomCode; registered by OnSelectedSubRoomCodeChanged.
    /// </summary>
    private Task SelectedSubRoomCodeTask = Task.CompletedTask;

    /// <summary>
    /// 设置所在子房间号Async方法
    /// </summary>
    /// <param name="subRoomCode">subRoomCode 属性</param>
    public async Task SetSelectedSubRoomCode(string subRoomCode)
    {
        SelectedSubRoomCode = subRoomCode;
        await SelectedSubRoomCodeTask;
    }


    /// <summary>
    /// 房间名称是否启用属性 bool
    /// </summary>
    [ObservableProperty]
    private bool _roomNameIsEnabled = true;

    /// <summary>
    /// 房间名称属性 string
    /// </summary>
    [ObservableProperty]
    private string _roomName;

    /// <summary>
    /// 区域列表属性 ObservableCollection<AreaInfo>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AreaInfo> _areaInfos = new();

    /// <summary>
    /// 所在分区属性 AreaInfo
    /// </summary>
    [ObservableProperty]
    private AreaInfo _selectedAreaInfo;


    /// <summary>
    /// 房间编号是否启用属性 bool
    /// </summary>
    [ObservableProperty]
    private bool _roomCodeIsEnabled = false;

    /// <summary>
    /// 房间编号属性 string
    /// </summary>
    [ObservableProperty]
    private string _roomCode;
    [ObservableProperty]
    private Visibility _cuxLockNoVisibility = Visibility.Collapsed;
    [ObservableProperty]
    private bool _cuxLockNo;
    [RelayCommand]
    private void ToggleCuxLockNo()
    {
        // Only shows or hides the lock option; CuxLockNo itself is changed by its own binding.
        CuxLockNoVisibility = CuxLockNoVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// 系统备注属性 List<SysType>
    /// </summary>
    [ObservableProperty]
    private List<SysType> _remarks = new();

    /// <summary>
    /// 所在系统备注属性 string
    /// </summary>
    [ObservableProperty]
    private string _selectedRemark;

    /// <summary>
    /// 房间类型列表属性 ObservableCollection<RoomType>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<RoomType> _roomTypes = new();

    /// <summary>
    /// 所在房间类型属性 RoomType
    /// </summary>
    [ObservableProperty]
    private RoomType _selectedRoomType;

    /// <summary>
    /// 房间价格属性 decimal
    /// </summary>
    [ObservableProperty]
    private decimal? _roomPrice;
    /// <summary>
    /// 房间价格 可见性 Visibility
    /// DMO Mode = Visible
    /// </summary>
    [ObservableProperty]
    private Visibility _roomPriceVisibility;
    /// <summary>
    /// 开放区域列表属性 ObservableCollection<AreaInfo>
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AreaInfo> _openAreaInfos = new();

    /// <summary>
    /// 所属开放分区属性 AreaInfo
    /// </summary>
    [ObservableProperty]
    private AreaInfo _selectedOpenAreaInfo;

    /// <summary>
    /// 最大卡数限制属性 int
    /// </summary>
    [ObservableProperty]
    private int? _maxCardCount = 65535;
    /// <summary>
    /// 最大卡数限制可见性
    /// DMO Mode = Collapsed
    /// Measure Mode = Visible
    /// Release Mode = Visible
    /// </summary>
    [ObservableProperty]
    private Visibility _maxCardCountVisibility;

    /// <summary>
    /// 脉冲模式开关 bool
    /// </summary>
    [ObservableProperty]
    private bool? _isChanelMode = false;

    /// <summary>
    /// 门禁与房间开关模式 bool
    /// </summary>
    [ObservableProperty]
    private bool? _isGate = false;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="roomRemark"></param>
    public CommonViewModel(HttpClient httpClient, RoomRemark roomRemark, SystemConfigService systemConfigService,
        ISharedService sharedService)
    {
        _httpClient = httpClient;
        _roomRemark = roomRemark;
        _systemConfigService = systemConfigService;
        _sharedService = sharedService;
    }

    /// <summary>
    /// 页面加载完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // The object returned by ShowLoading is disposed when Loaded returns, after every awaited
        // read below.
        using var loading = this.ShowLoading("Loading");

        if (_systemConfig == null)
            _systemConfig = await _systemConfigService.GetConfigAsync();

        // Room price is shown only in DMO mode, and the card limit only in Measure or Release
        // mode.
        RoomPriceVisibility = _systemConfig.AppRunMode == AppRunMode.DMO
            ? Visibility.Visible
            : Visibility.Collapsed;

        MaxCardCountVisibility = _systemConfig.AppRunMode is AppRunMode.Measure
            or AppRunMode.Release
            ? Visibility.Visible
            : Visibility.Collapsed;


        // Sub-room letters are filled before buildings so the name built later in the building
        // cascade already has the chosen suffix. At this point the sub-room handler returns early
        // because no building is selected yet.
        await ReadSubRoomCodes();
        ReadRemark();
        await ReadBuilding();
        await ReadAreaInfo();
        await ReadRoomType();
    }

    /// <summary>
    /// 读取子房间号Async方法
    /// </summary>
    public async Task ReadSubRoomCodes()
    {
        // The blank first entry means "no sub-room letter" and is the default selection, followed
        // by "A" to "Z" for 27 entries in all.
        SubRoomCodes.Add("");
        for (var c = 'A'; c <= 'Z'; c++)
        {
            SubRoomCodes.Add(c.ToString());
        }

        await SetSelectedSubRoomCode(SubRoomCodes.FirstOrDefault());
    }

    /// <summary>
    /// 读取系统备注方法
    /// </summary>
    public void ReadRemark()
    {
        // Placeholder with code -1 and an empty name, so the default remark selection is blank.
        Remarks.Add(new SysType { TypeCode = -1, TypeName = "" });
        Remarks.AddRange(_roomRemark.Items);
        // May be replaced later by the remark of the selected room type.
        SelectedRemark = Remarks.FirstOrDefault()?.TypeName;
    }

    /// <summary>
    /// 读取房间类型Async方法
    /// </summary>
    public async Task ReadRoomType()
    {
        var resultDto = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
            return;
        }

        // Selecting the first type copies its price, card limit and remark through
        // OnSelectedRoomTypeChanged.
        RoomTypes.AddRange(resultDto.Data.ToArray());
        SelectedRoomType = RoomTypes.FirstOrDefault();
    }

    /// <summary>
    /// 读取区域Async方法
    /// </summary>
    public async Task ReadAreaInfo()
    {
        var resultDto = await _httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
            return;
        }

        // The same response fills both the area list and the open-area list; neither gets a
        // default selection here.
        AreaInfos.AddRange(resultDto.Data.ToArray());
        OpenAreaInfos.AddRange(resultDto.Data.ToArray());
    }

    /// <summary>
    /// 读取楼栋Async方法
    /// </summary>
    public async Task ReadBuilding()
    {
        var resultDto = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
            return;
        }

        Buildings.AddRange(resultDto.Data.ToArray());
        // Selecting the first building starts the chain: layers, then the first layer, then the
        // max serial, RoomName and RoomCode.
        await SetSelectedBuilding(Buildings.FirstOrDefault());
    }


    async partial void OnSelectedBuildingChanged(Building oldValue, Building newValue)
    {
        try
        {
            // Returning before AwaitableCompletionSource leaves the task field untouched, so a
            // caller awaiting it finishes at once.
            if (SelectedBuilding == null) return;
            // The using scope covers the layer reload, which ties SelectedBuildingTask to this
            // handler's work.
            using var _ = new AwaitableCompletionSource(ref SelectedBuildingTask);
            await ReadBuildingLayer(SelectedBuilding);
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    async partial void OnSelectedBuildingLayerChanged(BuildingLayer oldValue, BuildingLayer newValue)
    {
        try
        {
            if (SelectedBuilding == null || SelectedBuildingLayer == null) return;
            using var _ = new AwaitableCompletionSource(ref SelectedBuildingLayerTask);

            await GetMaxLayerSn(SelectedBuilding, SelectedBuildingLayer);
            // LayerCode is turned into a number with 0 as the fallback, so leading zeros drop.
            var layer = (SelectedBuildingLayer?.LayerCode).ToInt(0);
            // Example: BuildingReplaceNo "B", LayerCode "03", LayerSn 7 and sub-room "A" give
            // layer 3, "307" and RoomName "B307A".
            var oldRoomName = $"{layer}{LayerSn.PadLeft(2, '0')}";
            // Setting RoomName runs OnRoomNameChanged, which may in turn set RoomCode.
            RoomName =
                $"{SelectedBuilding.BuildingReplaceNo}{oldRoomName}{SelectedSubRoomCode}";
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    async partial void OnSelectedSubRoomCodeChanged(string oldValue, string newValue)
    {
        try
        {
            if (SelectedBuilding == null || SelectedBuildingLayer == null || SelectedSubRoomCode == null) return;
            using var _ = new AwaitableCompletionSource(ref SelectedSubRoomCodeTask);
            // The serial is fetched again so the rebuilt name uses the current value for this
            // building and layer.
            await GetMaxLayerSn(SelectedBuilding, SelectedBuildingLayer);
            var layer = (SelectedBuildingLayer.LayerCode).ToInt(0);
            var oldRoomName = $"{layer}{LayerSn.PadLeft(2, '0')}";
            RoomName =
                $"{SelectedBuilding.BuildingReplaceNo}{oldRoomName}{SelectedSubRoomCode}";
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Recovers LayerSn from a RoomCode edited or derived elsewhere, so the serial stays consistent
    /// with the code.
    /// </summary>
    private void CalcLayerSn()
    {
        if (string.IsNullOrEmpty(RoomCode)) return;
        if (SelectedBuilding == null) return;
        if (SelectedBuildingLayer == null) return;


        var startIndex = 0;
        if (!string.IsNullOrEmpty(SelectedBuilding.BuildingReplaceNo))
        {
            // The layer number is searched only after the building prefix, so digits inside the
            // prefix are not mistaken for the layer. If the prefix is missing, the search starts
            // at 0.
            startIndex = RoomCode.IndexOf(SelectedBuilding.BuildingReplaceNo, StringComparison.OrdinalIgnoreCase);
            if (startIndex >= 0)
            {
                startIndex += SelectedBuilding.BuildingReplaceNo.Length;
            }
            else
            {
                startIndex = 0;
            }
        }

        startIndex = RoomCode.IndexOf(SelectedBuildingLayer.LayerCode.ToInt(0).ToString(), startIndex,
            StringComparison.OrdinalIgnoreCase);
        if (startIndex >= 0)
        {
            startIndex += SelectedBuildingLayer.LayerCode.ToInt(0).ToString().Length;
            // Everything after the layer digits is the serial. Example: empty prefix, layer "3",
            // RoomCode "00307": "3" is found at index 2, start becomes 3, and "07" gives LayerSn
            // 7.
            var actualIndex = RoomCode[startIndex..];
            // LayerSn is written only when the parsed value differs from the current one.
            if (actualIndex.ToShort() == LayerSn) return;
            LayerSn = actualIndex.ToShort();
        }
        else
        {
            // If the layer number is not found, the last two characters are taken as the serial.
            var actualIndex = RoomCode.Right(2);
            if (actualIndex.ToShort() == LayerSn) return;
            LayerSn = actualIndex.ToShort();
        }
    }

    partial void OnRoomNameChanged(string oldValue, string newValue)
    {
        // With the lock on, RoomCode is edited by hand and name changes leave it alone.
        if (CuxLockNo) return;
        if (RoomName.IsNullOrEmpty()) return;
        if (RoomName.Contains(","))
        {
            // Reassigning re-enters this handler with the comma-free name, which derives the code.
            // The outer call then repeats the derivation on the same cleaned name.
            RoomName = RoomName.Replace(",", "");
        }

        var roomCode = _sharedService.GetRoomCodeByRoomName(RoomName, 7);
        // An empty result leaves the current RoomCode unchanged.
        if (roomCode.IsNotEmptyOrNull())
        {
            RoomCode = roomCode;
        }
    }

    partial void OnRoomCodeChanged(string oldValue, string newValue)
    {
        // Pads to at least five characters, for example "307" to "00307". The re-entrant set sees
        // an equal value, so the generated setter does not call this handler again.
        RoomCode = RoomCode?.PadLeft(5, '0');
        CalcLayerSn();
    }

    partial void OnCuxLockNoChanged(bool oldValue, bool newValue)
    {
        // The room code field is editable only while the lock is on.
        RoomCodeIsEnabled = CuxLockNo;
    }

    partial void OnSelectedRoomTypeChanged(RoomType oldValue, RoomType newValue)
    {
        if (SelectedRoomType == null) return;
        // These assignments pass through the range checks in the RoomPrice and MaxCardCount
        // handlers.
        RoomPrice = SelectedRoomType.RoomPrice;
        MaxCardCount = SelectedRoomType.MaxCardCount;
        SelectedRemark = SelectedRoomType.Remark.TranslateL();
    }


    partial void OnRoomPriceChanged(decimal? oldValue, decimal? newValue)
    {
        // Clamps to 0..1000000. For example, 1500000 becomes 1000000, and the re-entrant call then
        // finds it in range. A null price compares false both ways and stays null.
        const int maxPrice = 1000000;
        if (RoomPrice < 0) RoomPrice = 0;
        if (RoomPrice > maxPrice) RoomPrice = maxPrice;
    }

    partial void OnMaxCardCountChanged(int? oldValue, int? newValue)
    {
        // Clamps to 0..65535 using the incoming value. A null value is left as is, because both
        // comparisons are false.
        if (newValue < 0)
            MaxCardCount = 0;
        if (newValue > 65535)
            MaxCardCount = 65535;
    }
}
