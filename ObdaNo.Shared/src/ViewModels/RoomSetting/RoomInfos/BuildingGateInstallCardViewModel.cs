/*
 * Makes an install card for a building's gate and records it on the server. Loading fetches all
 * buildings and preselects the first one. Confirming builds a lock number from the selected
 * building's code and asks MakeInstallCardService to write the card with the gate lock type and
 * the chosen channel mode. It then posts a MakeCardRecord holding the returned card code and the
 * current user from ClientVar. The window closes only after the card is made and the record is
 * saved.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

/// <summary>
///     楼栋大门安装卡 ViewModel
/// </summary>
public partial class BuildingGateInstallCardViewModel : ViewModelBase
{
    #region Property & Fields

    private readonly HttpClient _httpClient;
    private readonly MakeInstallCardService _makeInstallCardService;
    private readonly DoorType _doorType;
    private readonly ClientVar _clientVar;

    /// <summary>
    ///     楼栋集合
    /// </summary>
    [ObservableProperty] private ObservableCollection<Building> _buildings;

    /// <summary>
    ///     是否为链路模式
    /// </summary>
    [ObservableProperty] private bool _isChanelMode;

    /// <summary>
    ///     选中的楼栋
    /// </summary>
    [ObservableProperty] private Building _selectedBuilding;

    #endregion

    #region Constructors

    public BuildingGateInstallCardViewModel(HttpClient httpClient, MakeInstallCardService makeInstallCardService,
        DoorType doorType, ClientVar clientVar)
    {
        _httpClient = httpClient;
        _makeInstallCardService = makeInstallCardService;
        _doorType = doorType;
        _clientVar = clientVar;

        Buildings = new ObservableCollection<Building>();
    }

    #endregion

    #region Cmmand && Act

    /// <summary>
    ///     加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await ReadBuilding();
    }

    // 读取楼栋数据
    public async Task ReadBuilding()
    {
        var result = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        Buildings.AddRange(result.Data.ToArray());

        // FirstOrDefault leaves the selection null when the server returns no buildings, and
        // OkAsync then rejects the confirm.
        SelectedBuilding = Buildings.FirstOrDefault();
    }

    /// <summary>
    ///     确认安装卡 Command
    /// </summary>
    [RelayCommand]
    private async Task OkAsync()
    {
        if (SelectedBuilding == null)
        {
            await View.ShowError(L.Text["请选择一个楼栋"], "Error");
            return;
        }

        // The loading indicator spans both the card making and the record save, and is disposed on
        // every return path.
        using var _ = this.ShowLoading("Loading");
        var iBuilding = SelectedBuilding.BuildingCode.ToInt();
        // The lock number uses BuildingCode exactly as written. For example, code "7" gives
        // iBuilding 7 and lockNo "7.000.00000".
        var lockNo = $"{SelectedBuilding.BuildingCode}.000.00000";
        var lockType = _doorType.RT_BUILDING_GATE.TypeCode; // 类型
        // 制作
        var result = await _makeInstallCardService.MakeCard(iBuilding, 0,
            lockNo, 0, lockType, IsChanelMode, View);
        // A status of 0 ends the command without an error message here, and no record is saved for
        // that attempt.
        if (result.Status == 0) return;

        // The record's building code is rebuilt from the integer and padded to three characters
        // with '0', so it can differ from the text in lockNo ("007" here versus "7" there). Floor,
        // room and area are fixed zeros for a gate card.
        var makeCardRecord = new MakeCardRecord
        {
            CardCode = result.Data, // 卡片号
            BuildingCode = iBuilding.PadLeft(3, '0'),
            LayerList = 0.PadLeft(3, '0'),
            RoomCode = "00000",
            SubRoomCode = string.Empty,
            RoomName = "RT_BUILDING_GATE",
            LockNoList = lockNo,
            AreaList = 0.ToString(),
            LockType = lockType,
            ChanelMode = IsChanelMode,
            Remark = string.Empty,
            CardTypeCode = (byte)EmCardType.INSTALL_CARD,
            CardType = "INSTALL_CARD",
            UserID = _clientVar.UserId,
            UserName = _clientVar.UserName,
            IDCode = _clientVar.UserId,
            IDType = "Others",
            Operator = _clientVar.UserId
        };

        // 保存制卡记录
        var ioResult = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeInstallCard",
            makeCardRecord);
        // If saving fails, the card has already been written; the error is shown and the window
        // stays open, so confirming again makes another card.
        if (!ioResult.Succeeded)
        {
            await View.ShowError(ioResult.Errors, "Error");
            return;
        }

        this.Close();
    }

    #endregion
}
