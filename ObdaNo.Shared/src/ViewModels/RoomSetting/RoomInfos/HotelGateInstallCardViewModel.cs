/*
 * Makes one install card for the hotel-gate lock type and logs it on the server. OkAsync shows a
 * loading overlay and asks MakeInstallCardService to write the card with fixed building, floor and
 * room values and the chosen channel mode. It then posts a MakeCardRecord built from the returned
 * card code and the current user in clientVar. The dialog closes only when both steps succeed.
 */
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using System.Net.Http;
using Furion.DependencyInjection;
using Furion.Localization;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using WinWpf.Shared.ViewModels.Base;
using Infrastructure.Shared.Extensions;
using static System.Net.WebRequestMethods;
using System.Text.Json;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using ObdaNo.Shared.Services;
using Infrastructure.Shared.Models;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class HotelGateInstallCardViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private HttpClient httpClient;
    private MakeInstallCardService makeInstallCardService;
    private DoorType doorType;
    private ObdaNo.Domain.Shared.ClientVar clientVar;

    /// <summary>
    /// Bound to the dialog's channel-mode option; it is passed to the card writer and stored in the
    /// record, so both carry the same value.
    /// </summary>
    [ObservableProperty] private bool isChanelMode;

    public HotelGateInstallCardViewModel(HttpClient httpClient, MakeInstallCardService makeInstallCardService, DoorType doorType, ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        this.httpClient = httpClient;
        this.makeInstallCardService = makeInstallCardService;
        this.doorType = doorType;
        this.clientVar = clientVar;
    }

    /// <summary>
    /// 确认按钮点击事件
    /// </summary>
    [RelayCommand]
    private async Task OkAsync()
    {
        // Disposing at the end of the method removes the overlay on every exit, including the
        // early returns.
        using var loading = this.ShowLoading("Loading");
        int lockType = doorType.RT_HOTEL_GATE.TypeCode;

        // The lock number string here is the same one stored as LockNoList below, so the card and
        // its record name the same target.
        var rt = await makeInstallCardService.MakeCard(0, 0, "000.000.11111", 0, lockType, IsChanelMode, View);
        // On failure nothing is saved and the dialog stays open; no error is shown from here.
        if (rt.Status == ResultStatus.Fail)
            return;

        // The user fields all come from clientVar, with UserId filling UserID, IDCode and
        // Operator.
        var makeCardRecord = new MakeCardRecord()
        {
            CardCode = rt.Data!,
            RoomName = "RT_HOTEL_GATE",
            BuildingCode = 0.PadLeft(3, '0'),
            LayerList = 0.PadLeft(3, '0'),
            RoomCode = "11111",
            SubRoomCode = string.Empty,
            LockNoList = "000.000.11111",
            AreaList = 0.ToString(),
            LockType = lockType,
            ChanelMode = IsChanelMode,
            Remark = string.Empty,
            CardTypeCode = 6,
            CardType = "INSTALL_CARD",

            UserID = clientVar.UserId,
            UserName = clientVar.UserName,
            IDCode = clientVar.UserId,
            IDType = "Others",
            Operator = clientVar.UserId,
        };

        var rt1 = await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeInstallCard", makeCardRecord);
        // A server failure shows rt1.Errors and keeps the dialog open, although the card has
        // already been written by then.
        if (!rt1.Succeeded)
        {
            await View.ShowError(rt1.Errors, "Error");
            return;
        }

        View.Close();
    }
}
