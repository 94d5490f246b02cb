/*
 * Batch-creates a range of rooms that share one set of room settings by sending a single request
 * to the server. The shared settings come from the selection and input properties inherited from
 * CommonViewModel, while this class adds only the room number range and the three optional
 * generation filters. OkAsync asks for confirmation, shows a loading indicator and builds a
 * template RoomInfo. It then checks the range, posts the template together with the range and
 * filters, and closes the window only when the server reports success.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Domain.Shared.Services;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class BatchCreateViewModel : CommonViewModel
{
    private readonly HttpClient _httpClient;

    public BatchCreateViewModel(HttpClient httpClient, RoomRemark roomRemark, SystemConfigService systemConfigService, ISharedService commonService)
        : base(httpClient, roomRemark, systemConfigService, commonService)
    {
        _httpClient = httpClient;
        // Both ends start at 1, so an untouched form holds the valid one-room range 1..1.
        RoomNoStart = 1;
        RoomNoEnd = 1;
    }

    /// <summary>
    /// 楼层开始房号
    /// </summary>
    [ObservableProperty]
    private int roomNoStart;

    /// <summary>
    /// 楼层结束房号
    /// </summary>
    [ObservableProperty]
    private int roomNoEnd;

    /// <summary>
    /// 生成类型1
    /// 锁号不以4结尾+楼层+房间号
    /// </summary>
    [ObservableProperty]
    private int? roomNoFilter1;

    /// <summary>
    /// 生成类型2
    /// 锁号不含4+楼层+房间号
    /// </summary>
    [ObservableProperty]
    private int? roomNoFilter2;

    /// <summary>
    /// 生成类型3
    /// 锁号不以4开头+楼层+房间号
    /// </summary>
    [ObservableProperty]
    private int? roomNoFilter3;

    [RelayCommand]
    private async Task OkAsync()
    {
        // Any answer other than Yes leaves the dialog open and sends nothing.
        if (await View.ShowConfirm(L.Text["是否确定要批量新增房间信息?"], "Question") != System.Windows.Forms.DialogResult.Yes) return;

        // The using declaration disposes the loading indicator on every exit path, including the
        // validation and server-error returns below.
        using var loading = this.ShowLoading("Loading");

        // The template is built from the inherited selections, and a missing selection becomes ""
        // or 0. Area1, Area4 and BuildingReplaceNo can stay null, and the card count, status and
        // in-use flag start at their empty values.
        var roominfo = new RoomInfo
        {
            BuildingCode = SelectedBuilding?.BuildingCode ?? "",                    // 楼宇编码
            LayerCode = SelectedBuildingLayer?.LayerCode ?? "",                     // 楼层编码
            RoomCode = RoomCode ?? "",                                              // 房间号
            SubRoomCode = SelectedSubRoomCode ?? "",                                // 分机号
            RoomName = RoomName ?? "",                                              // 房间名称
            RoomTypeId = SelectedRoomType?.Id ?? 0,                                 // 房型Id
            Area1 = SelectedAreaInfo?.AreaCode,                                     // 区域编号
            Area4 = SelectedOpenAreaInfo?.AreaCode,                                 // 公共区域编号
            RoomPrice = RoomPrice,                                                  // 房间价格
            MaxCardCount = MaxCardCount,                                            // 最大卡片数量
            IsChanelMode = IsChanelMode,                                            // 隔离模式
            IsGate = IsGate,                                                        // 是否为总控
            Remark = Remarks.GetRemark( SelectedRemark ),                           // 备注
            CurrCardCount = 0,                                                      // 确认后房间卡片总数为0
            StatusCode = 0,                                                         // 房间初始状态
            InUsed = false,                                                         // 房间信息是否被使用(无任何卡片时表示未被使用)
            LayerSN = LayerSn,                                                      // 楼层顺序号
            BuildingReplaceNo = SelectedBuilding?.BuildingReplaceNo                 // 锁号修正值
        };
        // A value such as 0 or -3 at either end is rejected before any request is made.
        if ( RoomNoStart <= 0 || RoomNoEnd <= 0 )
        {
            await View.ShowError(L.Text["房号范围不能小于等于0"], "Error");
            return;
        }
        // An equal start and end, such as 5..5, is accepted as a single room, while 8..5 is
        // rejected.
        if (RoomNoStart > RoomNoEnd)
        {
            await View.ShowError(L.Text["起始房号不能大于结束房号"], "Error");
            return;
        }

        var param0 = new BatchCreateRoomInfoDto
        {
            RoomInfo = roominfo,
            RoomNoStart = RoomNoStart,
            RoomNoEnd = RoomNoEnd,
            RoomNoFilter1 = RoomNoFilter1,
            RoomNoFilter2 = RoomNoFilter2,
            RoomNoFilter3 = RoomNoFilter3
        };

        // The nullable filters are sent as they are, and nothing in this method expands the range,
        // so the individual rooms are produced by whatever handles this request.
        var result = await _httpClient.PostJsonAsync<BatchCreateRoomInfoDto, string>("/Api/RoomInfo/BatchCreate", param0);
        if (!result.Succeeded)
        {
            // On failure the errors are shown and the window stays open, so the user can adjust
            // the input and try again.
            await View.ShowError(result.Errors, "Error");
            return;
        }
        // On success the server's message is shown first, and the window closes once that dialog
        // returns.
        await View.ShowInfo(result.Message, "Information");
        ((Window)View).Close();
    }
}
