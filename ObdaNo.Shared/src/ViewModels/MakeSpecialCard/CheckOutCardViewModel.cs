/*
 * View model for issuing a checkout card on a card reader. Loaded checks permission, caches the
 * system config, fills the building and employee lists and fetches the first replace number.
 * Picking a building reloads its floors, and the two limit switches clear the building or floor
 * choices when turned off. MakeCard validates the form, rewrites the replace number, writes the
 * card through ReaderService, reads the card's expiry back and posts a record to the server.
 * _clientVar.IsMakingCard is set while the card is written and cleared in finally, so it is reset
 * on every exit path.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Domain.Model.Dtos.BuildingLayers;
using static LockSDK.Service.ReaderService;
using ObdaNo.Shared.Services;
using System.Windows.Ink;
using Domain.Shared.Extensions;
using Infrastructure.Shared.Extensions;
using System.Runtime.InteropServices.ComTypes;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class CheckOutCardViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    SystemConfigService systemConfigService,
    ReaderService readerService,
    CheckRewriterService checkRewriterService,
    ObdaNo.Domain.Shared.ClientVar clientVar) : UserControlViewModelBase
{
    #region Services
    private readonly HttpClient _httpClient = httpClient;
    private readonly SysPowerServices _sysPowerServices = sysPowerServices;
    private readonly SystemConfigService _systemConfigService = systemConfigService;
    private readonly ReaderService _readerService = readerService;
    private readonly CheckRewriterService _checkRewriterService = checkRewriterService;
    #endregion
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar = clientVar;

    /// <summary>
    /// Filled once in Loaded and reused afterwards. MakeCard dereferences it with !, so Loaded must
    /// have reached the config step first.
    /// </summary>
    private SystemConfig? _systemConfig;

    [ObservableProperty] private bool _limitBuildings = true;

    [ObservableProperty] private ObservableCollection<BuildingDto> _buildings = [];

    [ObservableProperty] private BuildingDto? _selectedBuilding = null;

    /// <summary>
    /// Keeps floor limiting in step with building limiting. Setting SelectedBuilding here fires
    /// OnSelectedBuildingChanged, which reloads the floors. Turning the limit off clears the
    /// building, which leaves an empty floor list.
    /// </summary>
    partial void OnLimitBuildingsChanged(bool oldValue, bool newValue)
    {
        LimitBuildingLayers = LimitBuildings;
        if (LimitBuildings == false)
        {
            SelectedBuilding = null;
        }
        else
        {
            SelectedBuilding = Buildings.FirstOrDefault();
        }
    }

    /// <summary>
    /// This handler is async void, so an exception that escapes it cannot be awaited by a caller.
    /// The catch turns such exceptions into an error dialog.
    /// </summary>
    async partial void OnSelectedBuildingChanged(BuildingDto? oldValue, BuildingDto? newValue)
    {
        try
        {
            await ReadBuildingLayer();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Incremented on each floor load. A response is applied only if no newer load started while it
    /// was in flight.
    /// </summary>
    private int _layerRequest;

    /// <summary>
    /// Example: building A is chosen (request 1), then building B (request 2) before A's reply
    /// arrives. A's reply then sees 1 != 2 and is dropped, so B's floors are not mixed with A's.
    /// </summary>
    public async Task ReadBuildingLayer()
    {
        var request = ++_layerRequest;
        // The list and counter are cleared before the building check, so a null or code-less
        // building still leaves an empty floor list.
        BuildingLayers.Clear();
        SelectedBuildingLayerCount = "0/5";

        if (SelectedBuilding?.BuildingCode.IsNotNullOrEmpty() != true)
        {
            return;
        }

        SelectedBuilding!.ShowAll = false;
        var result = await _httpClient.PostJsonAsync<BuildingDto, List<BuildingLayerDto>>("/Api/BuildingLayer/GetLayerList",
            SelectedBuilding);
        if (request != _layerRequest) return;
        if (result.Succeeded != true)
        {
            await View.ShowError(result.Errors!);
            return;
        }

        BuildingLayers.AddRange(result.Data!.ToArray());
    }

    [ObservableProperty] private bool _limitBuildingLayers = true;

    [ObservableProperty] private ObservableCollection<BuildingLayerDto> _buildingLayers = [];

    [ObservableProperty] private BuildingLayerDto? _selectedBuildingLayer = null;

    [ObservableProperty] private string _selectedBuildingLayerCount = "0/5";

    /// <summary>
    /// Runs after a floor row is clicked. If more than five floors are now checked, it unchecks
    /// SelectedBuildingLayer and shows an error. If nothing is selected, the count can read above
    /// five, for example "6/5", and MakeCard rejects that again.
    /// </summary>
    [RelayCommand]
    public async Task BuildingLayersRowClickHandle()
    {
        if (BuildingLayers.Count(r => r.IsChecked) > 5)
        {
            if (null != SelectedBuildingLayer)
            {
                SelectedBuildingLayer.IsChecked = false;
                await View.ShowError(L.Text["楼层数量最多选5个"]!, "Error");
            }
        }

        // Recounted from the checked flags rather than incremented, so the label also stays
        // correct after the rollback above.
        SelectedBuildingLayerCount = $"{BuildingLayers.Count(r => r.IsChecked)}/5";
    }

    partial void OnLimitBuildingLayersChanged(bool oldValue, bool newValue)
    {
        if (newValue == false)
        {
            BuildingLayers.ForEach(l => l.IsChecked = false);
            SelectedBuildingLayer = null;
            SelectedBuildingLayerCount = "0/5";
        }
    }

    /// <summary>
    /// The Disable* flags feed checkoutGuestOnly and checkoutStaffOnly in MakeCard, and the
    /// IsEnabled twins gate their checkboxes. Loaded overrides all six for CX08M readers.
    /// </summary>
    [ObservableProperty] private bool _disableAllIsEnabled = true;

    [ObservableProperty] private bool _disableAll = true;

    [ObservableProperty] private bool _disableGuestCardIsEnabled = true;

    [ObservableProperty] private bool _disableGuestCard;

    [ObservableProperty] private bool _disableMultiDoorCardIsEnabled = true;
    [ObservableProperty] private bool _disableMultiDoorCard;

    /// <summary>
    /// Starting value only. After a successful write it is replaced by the expiry read back from
    /// the card.
    /// </summary>
    [ObservableProperty] private DateTime _expirationDate = DateTime.Now.AddDays(2);

    [ObservableProperty] private ObservableCollection<Employees> _employees = [];

    [ObservableProperty] private Employees? _selectedEmployees = null;

    [ObservableProperty] private string? _remark;

    /// <summary>
    /// Permission check shared by Loaded and MakeCard. With showError false, a denied check returns
    /// false silently.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var checkPower = await _sysPowerServices.GetPower(37);
        if (checkPower.Succeeded)
        {
            return true;
        }
        if (showError)
        {
            await View.ShowError(checkPower.Errors!);
        }
        return false;
    }

    /// <summary>
    /// Each failed step returns early, so later steps are skipped. For example, a failed building
    /// load leaves employees and the replace number unloaded.
    /// </summary>
    public override async Task Loaded(object sender, System.EventArgs e)
    {
        var hasPower = await HasPower();
        if (hasPower == false)
        {
            View.ShowNoAccessPage();
            return;
        }

        if (_systemConfig is null)
        {
            _systemConfig = await _systemConfigService.GetConfigAsync();
        }

        var buildingList = await _httpClient.PostAsync<List<BuildingDto>>("/Api/Building/ReadAll");
        if (buildingList.Succeeded != true)
        {
            await View.ShowError(buildingList.Errors!);
            return;
        }
        Buildings.ClearAll().AddRange(buildingList.Data!.ToArray());
        // Selecting the first building triggers the floor reload through
        // OnSelectedBuildingChanged.
        SelectedBuilding = Buildings.FirstOrDefault();

        var employeesResult = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (employeesResult.Succeeded != true)
        {
            await View.ShowError(employeesResult.Errors!);
            return;
        }
        Employees.ClearAll().AddRange(employeesResult.Data!.ToArray());

        // Uses the current ReplaceLastOne so the displayed number matches the checkbox state.
        await GetReplaceNo(ReplaceLastOne);

        if (_clientVar.ReaderType == ReaderType.CX08M)
        {
            DisableAllIsEnabled = false;
            DisableAll = false;
            DisableGuestCardIsEnabled = true;
            DisableGuestCard = true;
            DisableMultiDoorCardIsEnabled = false;
            DisableMultiDoorCard = false;
        }
    }

    [ObservableProperty] private bool _replaceLastOne;

    [ObservableProperty] private bool _replaceLastOneIsEnabled;

    /// <summary>
    /// If the user ticks the box but declines the confirmation, the tick is undone. The replace
    /// number is refetched either way, so it always reflects the final checkbox state.
    /// </summary>
    [RelayCommand]
    public async Task ReplaceLast()
    {
        if (ReplaceLastOne)
        {
            var confirmResult = await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"]!, "Question");
            if (confirmResult != System.Windows.Forms.DialogResult.Yes)
            {
                ReplaceLastOne = false;
            }
        }

        await GetReplaceNo(ReplaceLastOne);
    }

    [RelayCommand]
    public void Toggle()
    {
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    [ObservableProperty] private int _replaceNo;

    /// <summary>
    /// Asks the server for the checkout-card replace number. isReplaceOld is sent along with the
    /// card type code, and the server returns it as a byte. On failure ReplaceNo keeps its previous
    /// value.
    /// </summary>
    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        var replaceNoResult = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>
            ("/Api/KeyCardReplaceNo/GetReplaceNo",
                new GetReplaceNoDto((byte)CardTypeCode.CHECKOUT_CARD, isReplaceOld));
        if (replaceNoResult.Succeeded != true)
        {
            await View.ShowError(replaceNoResult.Errors!);
            return false;
        }

        ReplaceNo = replaceNoResult.Data;

        return true;
    }

    [RelayCommand]
    public async Task MakeCard()
    {
        var hasPower = await HasPower();
        if (hasPower == false)
        {
            return;
        }

        // Validation order is building, floors (count from 1 to 5), expiry (only when
        // CheckDateValid is set), then cardholder (only when CheckSpecialCardUser is set). The
        // first failing rule shows an error and stops.
        if (LimitBuildings == true && SelectedBuilding is null)
        {
            await View.ShowError(L.Text["请选择一个楼栋"]!, "Error");
            return;
        }

        if (LimitBuildingLayers)
        {
            if (BuildingLayers.Count(r => r.IsChecked) <= 0)
            {
                await View.ShowError(L.Text["请选择一个楼层"]!, "Error");
                return;
            }

            if (BuildingLayers.Count(r => r.IsChecked) > 5)
            {
                await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", 5]!, "Error");
                return;
            }
        }
        else
        {
            // With floor limiting off, any leftover ticks are cleared so the layer list below
            // falls back to "000".
            BuildingLayers.ForEach(l => l.IsChecked = false);
        }

        if (_systemConfig!.CheckDateValid.GetValueOrDefault())
        {
            if (!_readerService.CheckValidDateTime(ExpirationDate))
            {
                await View.ShowError(L.Text["无效的有效期"]!, "Error");
                return;
            }
        }

        if (_systemConfig!.CheckSpecialCardUser.GetValueOrDefault() && SelectedEmployees is null)
        {
            await View.ShowError(L.Text["持卡人不能为空"]!, "Error");
            return;
        }

        var r = await View.ShowConfirm(L.Text["是否确定要制作退房卡?"]!, "Question");
        if (r != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        using var loading = View.ShowLoading();
        try
        {
            // A false result from PreparedIssue aborts before anything is written. The finally
            // block still runs.
            var confirmError = await _checkRewriterService.PreparedIssue(View);
            if (!confirmError)
            {
                return;
            }
            // The replace number is fetched again right before writing, so the card carries the
            // server's current value rather than the one shown when the page loaded.
            var newReplaceNoResult = await GetReplaceNo(ReplaceLastOne);
            if (!newReplaceNoResult)
            {
                return;
            }

            _clientVar.IsMakingCard = true;

            // The flag value is inverted from the limit switches: no building limit means
            // allBuildings is true. The same value is stored as text in TimeSection1.
            var timeSection1 = _readerService.GetMakeCardFlagsValue(openDbLock:false,
                channelMode: false,allBuildings:!LimitBuildings,allLayers:!LimitBuildingLayers,checkoutGuestOnly:DisableGuestCard,
                checkoutStaffOnly: DisableMultiDoorCard);

            // Floor codes are zero-padded to three digits and joined with dots. For example,
            // checked floors "1" and "12" give "001.012".
            var layerList = string.Join(".", BuildingLayers.Where(l => l.IsChecked).Select(l => l.LayerCode.PadLeft(3, '0')));
            if(layerList.IsNullOrEmpty())
            {
                layerList = "000";
            }

            // Taken once before the loop, so retries after a failed write reuse the same check-in
            // time.
            var checkInDate = DateTime.Now;
            while (true)
            {
                // With no building selected, BuildingCode.ToInt() is skipped and 0 is sent.
                var cardCodeResult = await _readerService.LS_MakeCheckoutCard(SelectedBuilding?.BuildingCode.ToInt() ?? 0, layerList,
                    checkInDate.ToString("yyyy-MM-dd HH:mm:ss"),
                    ExpirationDate.ToString("yyyy-MM-dd HH:mm:ss"), "2000-00-00 00:00:00",
                    timeSection1, ReplaceNo);
                // Status 0 means the write failed. Answering Yes repeats the write with the same
                // parameters, and any other answer leaves without saving a record.
                if (cardCodeResult.Status == 0)
                {
                    var r1 = await View.ShowConfirm(cardCodeResult.Message.TranslateErrorX(),
                        L.Text["制卡失败,是否重试?"]!);
                    if (r1 == System.Windows.Forms.DialogResult.Yes)
                    {
                        continue;
                    }

                    return;
                }

                var cardCode = cardCodeResult.Data;
                var cardInfoResult = await _readerService.LS_GetCardInformation(1720210858);
                if (cardInfoResult.Status == 0)
                {
                    await View.ShowError(cardInfoResult.Message.TranslateErrorX(), "Error");
                    return;
                }

                // The expiry the card actually holds overwrites the form value, so the record and
                // the screen show what was written.
                ExpirationDate = cardInfoResult.Data.EDateTime.ToDateTime();

                var makeCardRecord = new MakeCardRecord()
                {
                    CardCode = cardCode,
                    CardTypeCode = (byte)CardTypeCode.CHECKOUT_CARD,
                    CardType = "CHECKOUT_CARD",
                    UserID = SelectedEmployees?.EmpID,
                    UserName = SelectedEmployees?.EmpName,
                    IDCode = SelectedEmployees?.EmpID,
                    IDType = "Others",
                    Operator = _clientVar.UserId,
                    CheckInDate = checkInDate,
                    CheckOutDate =ExpirationDate,
                    BuildingCode = LimitBuildings ? SelectedBuilding?.BuildingCode : "All",
                    LayerList = LimitBuildingLayers ? layerList : "All",
                    TimeSection1 = timeSection1.ToString(),
                    ReplaceNo = (byte)ReplaceNo,
                    Remark = Remark,
                };
                var addResult = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeCheckoutCardRecord", makeCardRecord);
                if (addResult.Succeeded != true)
                {
                    await View.ShowError(addResult.Errors!);
                    return;
                }

                // The auto-report option is cleared after each successful card, so the next card
                // does not invalidate earlier ones unless the user ticks it again.
                ReplaceLastOne = false;
                await View.ShowInfo(L.Text["制卡成功"]!, "Information");
                return;
            }
        }
        finally
        {
            // Runs on every exit from the try, including early returns and exceptions, so the
            // making-card flag never stays set.
            _clientVar.IsMakingCard = false;
        }
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
