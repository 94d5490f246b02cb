/*
 * Turns the rooms in DownloadList into lock SDK room records and sends them to LockSdkDllService
 * in one batch. It then reports either the number of rooms sent or the error message, and closes
 * the view only on success. DownloadList has to be set before the OK command runs, because that
 * command is the only place it is read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class DownLoadHandSimeViewModel : ViewModelBase
{
    private readonly LockSdkDllService _lockSdkDllService;
    private readonly ClientVar _clientVar;

    public DownLoadHandSimeViewModel(LockSdkDllService lockSdkDllService, ClientVar clientVar)
    {
        _lockSdkDllService = lockSdkDllService;
        _clientVar = clientVar;
    }

    /// <summary>
    /// 房间数据
    /// </summary>
    public List<RoomInfosDto> DownloadList { get; set; }

    [RelayCommand]
    private async Task OkAsync()
    {
        using Loading loading = this.ShowLoading(L.Text["正在下载房间数据..."]);

        // 下载房间数据
        var roomInfo = new List<ROOM_INFO>();
        // Records go out sorted by ln, so the batch order does not depend on the caller's list
        // order. bc and lc are converted to unsigned numbers, a missing a1 becomes area 0, and
        // r.ic is the only per-room input to the flags value.
        foreach (var r in DownloadList.OrderBy(r => r.ln))
        {
            ROOM_INFO param = new()
            {
                Building = r.bc.ToUInt32(),
                Floor = r.lc.ToUInt32(),
                RoomNo = r.ln,
                RoomType = r.lt.Value,
                iAreaNo = (uint)(r.a1 ?? 0),
                Flags = _lockSdkDllService.GetMakeCardFlagsValue(
                    false,
                    r.ic,
                    false,
                    false,
                    true)
            };
            roomInfo.Add(param);
        }

        // IsMakingCard is true only while the SDK download is awaited, so other code sharing
        // ClientVar can see that a card operation is under way. It is reset before any dialog is
        // shown.
        _clientVar.IsMakingCard = true;
        Result ret = await _lockSdkDllService.LS_DownloadRoomData(roomInfo.ToArray());
        _clientVar.IsMakingCard = false;
        if (ret.Status == ResultStatusCode.Error)
        {
            await View.ShowError(ret.Message, "Error");
            return;
        }

        await View.ShowInfo(L.Text["成功下载{0}个房间", roomInfo.Count], "Information");
        View.Close();
    }
}
