/*
 * Builds a new room record from the form, posts it to the create endpoint, and prepares the form
 * for the next room. Before posting, it works out the building prefix from the room name. After a
 * successful create, it refreshes the caller's page through the ReadPage callback, stores the
 * prefix on the selected building, resets some fields and composes the next suggested room name.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared.Services;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Serilog;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using static System.Linq.Enumerable;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class CreateViewModel : CommonViewModel
{
    private readonly HttpClient _httpClient;

    public CreateViewModel(HttpClient httpClient, RoomRemark roomRemark, SystemConfigService systemConfigService, ISharedService commonService)
        : base(httpClient, roomRemark, systemConfigService, commonService)
    {
        _httpClient = httpClient;
    }

    [RelayCommand]
    private async Task OkAsync()
    {

        using var loading = this.ShowLoading("Loading");
        
        var roomInfo = new RoomInfo
        {
            BuildingCode = SelectedBuilding?.BuildingCode ?? "",//楼栋
            LayerCode = SelectedBuildingLayer?.LayerCode ?? "",//楼层
            RoomCode = RoomCode ?? "",//房间
            SubRoomCode = SelectedSubRoomCode ?? "",//子房
            RoomName = RoomName ?? "",//房间名称
            RoomTypeId = SelectedRoomType?.Id ?? 0,//房间类型
            Area1 = SelectedAreaInfo?.AreaCode,//所属区域
            Area4 = SelectedOpenAreaInfo?.AreaCode,//所属区域
            RoomPrice = RoomPrice,//房间价格
            MaxCardCount = MaxCardCount,//房间最大可刷卡次数
            IsChanelMode = IsChanelMode,//锁卡模式
            IsGate = IsGate,//门禁点
            Remark = RoomRemarkExtension.GetRemark(Remarks, SelectedRemark),//备注
            CurrCardCount = 0,//已刷卡次数
            StatusCode = 0,//房间状态
            InUsed = false,//是否使用
            LayerSN = LayerSn,//楼栋房间顺序号
        };

        // The prefix is only derived for layer numbers from 1 to 99. For other layers,
        // BuildingReplaceNo is left as RoomInfo's default.
        var layer = roomInfo.LayerCode.ToInt();
        if (layer > 0 && layer < 100)
        {
            //层号
            var layers = roomInfo.LayerCode.ToInt().ToString() + LayerSn.PadLeft(2, '0');
            // The last occurrence is used, so a prefix that happens to contain the same digits is
            // kept whole.
            var index = roomInfo.RoomName.LastIndexOf(layers, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                var buildingReplaceNo = roomInfo.RoomName.Substring(0, index);
                roomInfo.BuildingReplaceNo=buildingReplaceNo;
            }
            else
            {
                // When the name does not contain the layer-and-sequence digits, the prefix falls
                // back to the one stored on the building.
                roomInfo.BuildingReplaceNo=SelectedBuilding!.BuildingReplaceNo;
            }
        }

        var result = await _httpClient.PostJsonAsync<RoomInfo, int>("/Api/RoomInfo/Create", roomInfo);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        
        if (ReadPage != null)
        {
            // The page is reloaded only if the owner set a callback.
            await ReadPage.Invoke(QueryType.Initialize);
        }
        
        // The prefix is stored on the building so that the next suggested name starts with it.
        SelectedBuilding!.BuildingReplaceNo = roomInfo.BuildingReplaceNo;

        await SetSelectedSubRoomCode(string.Empty);

        SelectedAreaInfo = null;
        

        CuxLockNo = false;

        await GetMaxLayerSn(SelectedBuilding, SelectedBuildingLayer);
        var layers1 = roomInfo.LayerCode.ToInt().ToString() + LayerSn.PadLeft(2, '0');
        // The next name is the prefix, the layer number without zeros, LayerSn padded to two
        // digits, and the sub-room code. For example, prefix "A", layer "003" and LayerSn "8" give
        // "A308".
        RoomName = SelectedBuilding!.BuildingReplaceNo + layers1 + SelectedSubRoomCode;
    }
    
    public Func<QueryType, Task>? ReadPage { get; set; }
    
    public override void Dispose()
    {
        // The callback is released before base disposal so that this view model no longer refers
        // to its owner.
        ReadPage = null;
        base.Dispose();
    }
}
