/*
 * Lets the user pick a building and one of its floors, issues a floor-gate install card for that
 * pair, and then saves a make-card record through the web API. Loading the view fetches all
 * buildings and selects the first one. Setting SelectedBuilding, whether from code or by the user,
 * reloads that building's floors, and the reload selects the first floor. The OK command checks
 * both selections and asks MakeInstallCardService to write the card. It posts the record only if
 * card making did not return an error.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class FloorGateInstallCardViewModel : ViewModelBase
{
    private readonly System.Net.Http.HttpClient _httpClient;
    private readonly MakeInstallCardService _makeInstallCardService;
    private readonly DoorType _doorType;
    private readonly ClientVar _clientVar;

    public FloorGateInstallCardViewModel(System.Net.Http.HttpClient httpClient, MakeInstallCardService makeInstallCardService, DoorType doorType, ClientVar clientVar)
    {
        _httpClient = httpClient;
        _makeInstallCardService = makeInstallCardService;
        _doorType = doorType;
        _clientVar = clientVar;

        // Both collections are created here because ReadBuilding and ReadBuildingLayer only add to
        // them or clear them and never replace them.
        Buildings = [];
        BuildingLayers = [];
    }

    /// <summary>
    /// 通道码
    /// </summary>
    [ObservableProperty]
    public partial bool IsChanelMode { get; set; }

    /// <summary>
    /// 楼栋
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<Building> Buildings { get; set; }

    /// <summary>
    /// 当前楼栋
    /// </summary>
    [ObservableProperty]
    public partial Building SelectedBuilding { get; set; }

    async partial void OnSelectedBuildingChanged(Building oldValue, Building newValue)
    {
        // Null occurs, for example, when ReadBuilding receives an empty list, because
        // FirstOrDefault then yields null. Floors are not reloaded in that case.
        if (newValue is null)
        {
            return;
        }

        await ReadBuildingLayer();
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await ReadBuilding();
    }

    /// <summary>
    /// 读取楼栋
    /// </summary>
    public async Task ReadBuilding()
    {
        // 加载数据
        ResultDto<List<Building>> r = await _httpClient.PostAsync<List<Building>>($"/Api/Building/ReadAll");
        if (!r.Succeeded)
        {
            await View.ShowError(r.Errors, "Error");
            return;
        }

        Buildings.AddRange(r.Data.ToArray());
        SelectedBuilding = Buildings.FirstOrDefault();
    }

    /// <summary>
    /// 楼栋层数
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<BuildingLayer> BuildingLayers { get; set; }


    /// <summary>
    /// 当前选择楼层
    /// </summary>
    [ObservableProperty]
    public partial BuildingLayer SelectedBuildingLayer { get; set; }


    /// <summary>
    /// Sequence number of the latest floor request. Each ReadBuildingLayer call increments it, so
    /// only the newest response fills BuildingLayers.
    /// </summary>
    private int _layerRequest;

    /// <summary>
    /// 读取楼栋楼层
    /// </summary>
    public async Task ReadBuildingLayer()
    {
        var request = ++_layerRequest;
        BuildingLayers.Clear();

        // A building with no code leaves the floor list empty after the Clear above.
        if (SelectedBuilding is not null && SelectedBuilding.BuildingCode.IsNotNullOrEmpty())
        {
            var r = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetAllLayerList", SelectedBuilding);
            // Drops a response that a newer selection has overtaken. If building A starts request
            // 1 and building B then starts request 2, A's reply sees 1 != 2 and returns without
            // touching the list.
            if (request != _layerRequest) return;
            if (!r.Succeeded)
            {
                await View.ShowError(r.Errors, "Error");
                return;
            }

            BuildingLayers.AddRange(r.Data.ToArray());
            SelectedBuildingLayer = BuildingLayers.FirstOrDefault();
        }
    }

    [RelayCommand]
    private async Task OkAsync()
    {
        if (SelectedBuilding is null)
        {
            await View.ShowError(L.Text["请选择一个楼栋"], "Error");
            return;
        }

        if (SelectedBuildingLayer is null)
        {
            await View.ShowError(L.Text["请选择一个楼层"], "Error");
            return;
        }

        Loading loading = this.ShowLoading("Loading");

        try
        {
            // 发卡参数
            int iBuilding = SelectedBuilding.BuildingCode.ToInt();
            int iLayer = SelectedBuildingLayer.LayerCode.ToInt();
            // The lock number joins the raw codes with dots and adds a fixed room part. Building
            // code "1" and layer code "2" give "1.2.00000".
            string lockNo = $"{SelectedBuilding.BuildingCode}.{SelectedBuildingLayer.LayerCode}.00000";
            int lockType = _doorType.RT_FLOOR_GATE.TypeCode;

            // 发卡
            Result<string> ret = await _makeInstallCardService.MakeCard(iBuilding, iLayer, lockNo, 0, lockType, IsChanelMode, View);
            // On an error result this method returns without a message of its own; the view is
            // passed to MakeCard. The finally block still disposes the loading indicator.
            if (ret.Status == ResultStatusCode.Error) { return; }

            // 发卡记录
            MakeCardRecord model = new()
            {
                CardCode = ret.Data,
                BuildingCode = iBuilding.PadLeft(3, '0'),
                LayerList = iLayer.PadLeft(3, '0'),
                RoomCode = "00000",
                SubRoomCode = string.Empty,
                RoomName = "RT_FLOOR_GATE",
                LockNoList = lockNo,
                AreaList = 0.ToString(),
                LockType = lockType,
                ChanelMode = IsChanelMode,
                Remark = string.Empty,
                CardTypeCode = 6,
                CardType = "INSTALL_CARD",
                UserID = _clientVar.UserId,
                UserName = _clientVar.UserName,
                IDCode = _clientVar.UserId,
                IDType = "Others",
                Operator = _clientVar.UserId
            };

            // 添加发卡记录
            var saveRet = await _httpClient.PostJsonAsync<MakeCardRecord, int>($"/Api/MakeCardRecord/AddMakeInstallCard", model);
            // If saving the record fails, the card has already been issued, and the dialog stays
            // open after the error is shown.
            if (!saveRet.Succeeded)
            {
                await View.ShowError(saveRet.Errors, "Error");
                return;
            }

            View.Close();
        }
        finally { loading?.Dispose(); }
    }
}
