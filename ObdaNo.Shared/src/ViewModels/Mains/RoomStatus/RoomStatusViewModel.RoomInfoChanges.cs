/*
 * Keeps the room-status board in step with single room change records instead of reloading
 * everything. For created or updated rooms it re-queries the server with the current filters
 * narrowed to that room's id, then either adds the result or copies it into the matching local
 * entry and regroups it. For deleted rooms it removes the local entry. After a handled change it
 * recomputes the empty-state visibility and the summary from AllRoomStatusData, and on any
 * exception it falls back to a full reload. It also rebuilds the floor list for the selected
 * building, with an "all" entry first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Serilog;
using Furion.Localization;
using Z.ExtensionMethods.VB;
using WinWpf.Shared.ViewModels.Base;
using Visibility = System.Windows.Visibility;
using WinWpf.Shared.Extensions;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

/// <summary>
/// 房态管理视图模型
/// </summary>
public partial class RoomStatusViewModel : UserControlViewModelBase
{
    /// <summary>
    /// 处理房间信息变更事件
    /// </summary>
    /// <param name="roomInfoLog"></param>
    /// <returns></returns>
    public async Task OnRoomInfoChanged(RoomInfoLog roomInfoLog)
    {
        try
        {
            // Actions other than "C", "U" and "D" match no case but still refresh visibility and
            // summary below.
            switch (roomInfoLog.Action)
            {
                case "C":
                case "U":
                    // The active filters are sent together with RoomInfoId so the query targets
                    // one room under the current view; an empty result ends the method without
                    // touching the list or summary.
                    var getRoomStatusDto = new GetRoomStatusDto
                    {
                        RoomTypeId = SelectedRoomType?.Id,
                        BuildingCode = SelectedBuilding?.BuildingCode,
                        LayerCode = SelectedBuildingLayer?.LayerCode,
                        RoomName = RoomName,
                        Remark = Remarks.GetRemark(SelectedRemark),
                        IndividualGuestRoomIsChecked = IndividualGuestRoomIsChecked,
                        GroupGuestRoomIsChecked = GroupGuestRoomIsChecked,
                        HourRoomIsChecked = HourRoomIsChecked,
                        MidnightRoomIsChecked = MidnightRoomIsChecked,
                        OutTodayRoomIsChecked = OutTodayRoomIsChecked,
                        OutTomorrowRoomIsChecked = OutTomorrowRoomIsChecked,
                        RoomInfoId = roomInfoLog.RoomInfoId
                    };
                    var result = await _httpClient.PostJsonAsync<GetRoomStatusDto, List<RoomStatusDto>>(
                        $"/Api/RoomInfo/GetRoomStatusData",
                        getRoomStatusDto);
                    // On failure the error is shown and the method returns, so visibility and
                    // summary are not recomputed.
                    if (!result.Succeeded)
                    {
                        _snackbarMessageQueue.Enqueue(result.Errors ?? "", true);
                        return;
                    }

                    var dbRoomStatusData = result.Data?.FirstOrDefault();

                    if (dbRoomStatusData == null)
                    {
                        return;
                    }

                    // Create appends to the flat list and its group; update copies fields into the
                    // local entry with the same Id and regroups it, and does nothing if no such
                    // entry exists.
                    if (roomInfoLog.Action == "C")
                    {
                        AllRoomStatusData.Add(dbRoomStatusData);
                        AddToGroup(dbRoomStatusData);
                    }
                    else
                    {
                        //修改的情况，只修改特定的数据
                        var modifyRoomStatusData = AllRoomStatusData.FirstOrDefault(r => r.Id == dbRoomStatusData.Id);

                        if (modifyRoomStatusData != null)
                        {
                            CopyRoomStatusData(dbRoomStatusData, modifyRoomStatusData);
                            UpdateGroupData(modifyRoomStatusData);
                        }
                    }

                    break;

                case "D":
                    // Delete needs no server call: the local entry is found by comparing its Id
                    // with RoomInfoId.
                    var deleteRoomStatusData = AllRoomStatusData.FirstOrDefault(r => r.Id == roomInfoLog.RoomInfoId);

                    if (deleteRoomStatusData != null)
                    {
                        AllRoomStatusData.Remove(deleteRoomStatusData);
                        RemoveFromGroup(deleteRoomStatusData);
                    }

                    break;
            }

            // Visible only when there is no grouped data.
            RoomStatusGroupDataVisibility = RoomStatusGroupData.IsEmpty() ? Visibility.Visible : Visibility.Collapsed;

            GetRoomStatusSummaryData(AllRoomStatusData);
        }
        catch (Exception ex)
        {
            Log.Error($"OnRoomInfoChanged:{ex}");
            // Invoke returns the async lambda's Task, which is awaited, so the full reload starts
            // on the view's UI thread.
            await View.Dispatcher.Invoke(async () =>
            {
                await GetRoomStatusData();
            });
        }
    }

    /// <summary>
    /// 加载所选楼栋的楼层列表
    /// </summary>
    private async Task LoadBuildingLayers()
    {
        // Id -1 with an empty LayerCode is the "all" option, so the list is never empty even
        // without a building.
        BuildingLayers.ClearAll().Add(new BuildingLayer { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });

        // Without a selected building code only the "all" entry remains.
        if (SelectedBuilding?.BuildingCode.IsNotNullOrEmpty() == true)
        {
            var result = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>(
                "/Api/BuildingLayer/GetAllLayerList",
                SelectedBuilding);
            if (!result.Succeeded)
            {
                // On error the method returns before SelectedBuildingLayer is reset.
                await View.ShowError(result.Errors, "Error");
                return;
            }

            BuildingLayers.AddRange(result.Data.ToArray());
        }

        // Picks the first entry, which is always the "all" option added above.
        SelectedBuildingLayer = BuildingLayers.FirstOrDefault();
    }
}
