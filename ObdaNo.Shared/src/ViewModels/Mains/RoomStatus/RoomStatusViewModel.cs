/*
 * View-model state for a room status screen's filters: the injected services are stored in
 * read-only fields, and room types and buildings are loaded by HTTP POST into bound collections.
 * Each load method remembers the current selection, rebuilds its list behind a localized
 * placeholder entry with Id -1, and then reselects the matching item by code. A room name string
 * and building layers are also kept as filter state.
 */
namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public partial class RoomStatusViewModel : UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    private readonly SystemConfigService _systemConfigService;
    private readonly UserConfigService _userConfigService;
    private readonly CalcPriceType _calcPriceType;
    private readonly BillRoomStatus _billRoomStatus;
    private readonly RoomRemark _roomRemark;
    private readonly HubClient _hubClient;
    private readonly ISnackbarMessageQueue _snackbarMessageQueue;

    public RoomStatusViewModel(
        HttpClient httpClient,
        SysPowerServices sysPowerServices,
        SystemConfigService systemConfigService,
        UserConfigService userConfigService,
        CalcPriceType calcPriceType,
        BillRoomStatus billRoomStatus,
        RoomRemark roomRemark,
        HubClient hubClient,
        ISnackbarMessageQueue snackbarMessageQueue
    )
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _systemConfigService = systemConfigService;
        _userConfigService = userConfigService;
        _calcPriceType = calcPriceType;
        _billRoomStatus = billRoomStatus;
        _roomRemark = roomRemark;
        _hubClient = hubClient;
        _snackbarMessageQueue = snackbarMessageQueue;
    }

    [ObservableProperty]
    private UserConfig _userConfig;

    public static RoomStatusViewModel Instance { get; private set; }

    #region 筛选
    /// <summary>
    /// 房型
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<RoomType> _roomTypes = [];
    [ObservableProperty]
    private RoomType _selectedRoomType;

    /// <summary>
    /// 读取房型
    /// </summary>
    /// <returns></returns>
    public async Task ReadRoomType()
    {
        // The current selection is captured before the list is cleared so it can be restored
        // afterwards. Matching by TypeCode rather than by reference lets the equal entry from the
        // reloaded list be chosen.
        RoomType num = SelectedRoomType;
        // The placeholder (Id -1, empty TypeCode) goes in first, so it stays in the list even when
        // the request fails. It is also the item the FirstOrDefault fallback picks.
        RoomTypes.ClearAll().Add(new RoomType { Id = -1, TypeCode = "", TypeName = L.Text["全部"] });
        var resultDto = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!resultDto.Succeeded)
        {
            // On failure the method returns with only the placeholder in the list and the old
            // selection reference left untouched.
            await View.ShowError(resultDto.Errors, "Error");
            return;
        }
        RoomTypes.AddRange(resultDto.Data.ToArray());
        if (num != null)
        {
            // For example, if "B" was selected and the new list has no "B", the placeholder at
            // index 0 becomes selected. If nothing was selected before, the selection is not set
            // at all.
            SelectedRoomType = RoomTypes.FirstOrDefault(a => a.TypeCode == num.TypeCode) ?? RoomTypes.FirstOrDefault();
        }
    }

    /// <summary>
    /// 楼栋
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Building> _buildings = [];
    [ObservableProperty]
    private Building _selectedBuilding;

    /// <summary>
    /// 读取楼栋
    /// </summary>
    /// <returns></returns>
    public async Task ReadBuilding()
    {
        // This follows the same pattern as ReadRoomType, but matches on BuildingCode and falls
        // back to the placeholder building.
        Building num = SelectedBuilding;
        Buildings.ClearAll().Add(new Building { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });
        var resultDto = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors, "Error");
            return;
        }
        Buildings.AddRange(resultDto.Data.ToArray());
        if (num != null)
        {
            SelectedBuilding = Buildings.FirstOrDefault(a => a.BuildingCode == num.BuildingCode) ?? Buildings.FirstOrDefault();
        }
    }

    /// <summary>
    /// 楼层
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BuildingLayer> _buildingLayers = [];
    [ObservableProperty]
    private BuildingLayer? _selectedBuildingLayer;

    /// <summary>
    /// 房间名
    /// </summary>
    [ObservableProperty]
    private string? _roomName;
    #endregion

    private bool _canEntryCallBack = true;
}
