/*
 * Loads room status data from the server using the current filters, keeps the full list, and
 * builds the grouped collection shown in the view, narrowed by the checked status option. Rooms
 * are grouped either by building and layer or by building alone, depending on the user setting.
 * Groups are sorted by key and the rooms in each group by name. Per-status counters are computed
 * from the whole list, not the filtered one. CopyRoomStatusData updates an existing DTO in place
 * and then recomputes its derived display values.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.UnifyResult;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;
public partial class RoomStatusViewModel
{
    //获取房态数据
    public async Task GetRoomStatusData()
    {

        try
        {
            // The loading indicator is disposed when the using block ends, including on the early
            // return after an error and when an exception goes to the catch.
            using (View.ShowLoading(L.Text["正在获取房态数据..."]))
            {

                GetRoomStatusDto getRoomStatusDto = new GetRoomStatusDto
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
                    OutTomorrowRoomIsChecked = OutTomorrowRoomIsChecked
                };
                //筛选房间
                ResultDto<List<RoomStatusDto>> res = await _httpClient.PostJsonAsync<GetRoomStatusDto, List<RoomStatusDto>>($"/Api/RoomInfo/GetRoomStatusData", getRoomStatusDto);
                if (!res.Succeeded)
                {
                    await View.ShowError(res.Errors, "Error");
                    return;
                }
                // AllRoomStatusData keeps the unfiltered list, because the status filter is
                // applied only while grouping, so the counts below cover every returned room.
                AllRoomStatusData = res.Data;
                RoomStatusGroupData = GetRoomStatusGroupData(AllRoomStatusData);

                RoomStatusGroupDataVisibility = RoomStatusGroupData.IsEmpty() ? Visibility.Visible : Visibility.Collapsed;
                GetRoomStatusSummaryData(AllRoomStatusData);
                // The selection is cleared because the previously selected object does not belong
                // to the newly loaded list.
                SelectedRoomStatus = null;
            }

        }
        catch (Exception e)
        {
            // Any exception is shown with the method name as a prefix and is not rethrown.
            await View.ShowError($"GetRoomStatusData:{e.Message}", "Error");
        }
    }
    //获取房态统计数据
    public void GetRoomStatusSummaryData(List<RoomStatusDto> allRoomStatusData)
    {
        // All counters are reset first, so a status absent from this load does not keep its
        // previous count.
        AllStatusCount = allRoomStatusData.Count;
        MaintainingCount = VacantDirtyCount = OccupyCount = VacantCleanCount = 0;
        // A null sc becomes 0 and counts as vacant clean, and codes outside 0 to 3 add only to
        // AllStatusCount. For example, sc values 1, 1, null, 3, 5 give AllStatusCount 5,
        // OccupyCount 2, VacantCleanCount 1, VacantDirtyCount 1 and MaintainingCount 0.
        var result = allRoomStatusData.GroupBy(r => r.sc.GetValueOrDefault()).ToList();
        foreach (var group in result)
        {
            switch (group.Key)
            {
                case 0:
                    VacantCleanCount = group.Count();
                    break;
                case 1:
                    OccupyCount = group.Count();
                    break;
                case 2:
                    MaintainingCount = group.Count();
                    break;
                case 3:
                    VacantDirtyCount = group.Count();
                    break;
                default:
                    break;
            }
        }

    }
    //获取当前选中的房间状态代码
    public int GetCurrentSelectedRoomStatusCode()
    {
        // The checks run in a fixed order, so if several flags are set the lowest code wins. -1
        // means no status filter and is returned both for the all option and when nothing is
        // checked.
        if (VacantCleanIsChecked)
        {
            return 0;
        }
        if (OccupyIsChecked)
        {
            return 1;
        }
        if (MaintainingIsChecked)
        {
            return 2;
        }
        if (VacantDirtyIsChecked)
        {
            return 3;
        }
        if (AllStatusIsChecked)
        {
            return -1;
        }

        return -1;
    }

    //获取房态组数据
    public ObservableGroupedCollection<string, RoomStatusDto> GetRoomStatusGroupData(List<RoomStatusDto> allRoomStatusData)
    {
        int currentSelectedRoomStatusCode = GetCurrentSelectedRoomStatusCode();
        IEnumerable<RoomStatusDto> currentSelectedRoomStatusDatas = null;
        if (currentSelectedRoomStatusCode == -1)
        {
            currentSelectedRoomStatusDatas = allRoomStatusData;
        }
        else
        {
            // Here the nullable sc is compared directly, so a room with a null sc is left out
            // whenever a specific code is chosen, even code 0.
            currentSelectedRoomStatusDatas = allRoomStatusData.Where(r => r.sc == currentSelectedRoomStatusCode);
        }
        return GetCurrentSelectedRoomStatusGroupData(currentSelectedRoomStatusDatas);


    }

    //获取当前选中房态的组数据
    public ObservableGroupedCollection<string, RoomStatusDto> GetCurrentSelectedRoomStatusGroupData(IEnumerable<RoomStatusDto> currentSelectedRoomStatusDatas)
    {

        IEnumerable<IGrouping<string, RoomStatusDto>> result = null;
        // In location mode, bc "A" and lc "3" give the key "A-3"; otherwise all layers of building
        // A share the key "A-All".
        if (UserConfig.ViewRoomGroupByMode == ViewRoomGroupByMode.房间位置)
        {
            result = currentSelectedRoomStatusDatas
               .GroupBy(room => $"{room.bc}-{room.lc}");
        }
        else
        {
            result = currentSelectedRoomStatusDatas.GroupBy(room => $"{room.bc}-All");
        }
        // Both sorts compare strings, so a room named "10" comes before "9", and group "A-10"
        // comes before "A-9".
        var CurrentSelectedRoomStatusGroupData
            = new ObservableGroupedCollection<string, RoomStatusDto>(result
                .Select(group => new ObservableGroup<string, RoomStatusDto>(
            group.Key,
            group.OrderBy(room => room.rn))) // 在每个组内按rn排序
            .OrderBy(group => group.Key)); // 最外层按组键排序
        return CurrentSelectedRoomStatusGroupData;
    }

    //复制房间状态数据
    public void CopyRoomStatusData(RoomStatusDto fromRoomStatusDto, RoomStatusDto toRoomStatusDto)
    {
        // Only the target is checked for null.
        if (toRoomStatusDto == null) return;
        toRoomStatusDto.Id = fromRoomStatusDto.Id;
        toRoomStatusDto.bc = fromRoomStatusDto.bc;
        toRoomStatusDto.lc = fromRoomStatusDto.lc;
        toRoomStatusDto.rc = fromRoomStatusDto.rc;
        toRoomStatusDto.sr = fromRoomStatusDto.sr;
        toRoomStatusDto.rn = fromRoomStatusDto.rn;
        toRoomStatusDto.ri = fromRoomStatusDto.ri;
        toRoomStatusDto.rt = fromRoomStatusDto.rt;
        toRoomStatusDto.p = fromRoomStatusDto.p;
        toRoomStatusDto.a1 = fromRoomStatusDto.a1;
        toRoomStatusDto.a4 = fromRoomStatusDto.a4;
        toRoomStatusDto.ln = fromRoomStatusDto.ln;
        toRoomStatusDto.r = fromRoomStatusDto.r;
        toRoomStatusDto.sc = fromRoomStatusDto.sc;
        toRoomStatusDto.cc = fromRoomStatusDto.cc;
        toRoomStatusDto.ci = fromRoomStatusDto.ci;
        toRoomStatusDto.co = fromRoomStatusDto.co;
        toRoomStatusDto.ul = fromRoomStatusDto.ul;
        toRoomStatusDto.ct = fromRoomStatusDto.ct;
        toRoomStatusDto.cp = fromRoomStatusDto.cp;
        toRoomStatusDto.bn = fromRoomStatusDto.bn;
        toRoomStatusDto.sl = fromRoomStatusDto.sl;
        toRoomStatusDto.so = fromRoomStatusDto.so;
        toRoomStatusDto.se = fromRoomStatusDto.se;
        toRoomStatusDto.pc = fromRoomStatusDto.pc;
        toRoomStatusDto.bg = fromRoomStatusDto.bg;

        // The refresh calls come after every field is set, so the foreground, other info, icons
        // and tooltip are derived from the complete new values.
        toRoomStatusDto.RefreshForeground();
        toRoomStatusDto.RefreshRoomOtherInfo();
        toRoomStatusDto.RefreshIconList();
        toRoomStatusDto.RefreshRoomToolTip();
    }

}
