/*
 * Context-menu commands for the selected room: mark it vacant dirty or vacant clean, re-read it
 * from the server, and check or process an occupied room whose stay data is incomplete. The two
 * status commands check the permission, require a selection, refuse rooms whose sc is 1 and post
 * the room name to the server, and they do not change the local object. The refresh command asks
 * for the selected room by name and copies the result into the existing selected object.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.UnifyResult;
using LockSDK.Service;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using Z.ExtensionMethods.VB;
using Timer = System.Timers.Timer;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;
// 模块化：房态相关命令


public partial class RoomStatusViewModel
{
    //房态维护->变脏房
    [RelayCommand]
    async Task MenuChangeToVacantDirty()
    {
        // Permission is checked before the selection, so a user without the right is stopped even
        // when no room is selected.
        if (!await HasPower(SysFunctionsConsts.更改房态))
        {
            return;
        }
        if (SelectedRoomStatus == null) return;
        ResultDto<bool> res = null;
        // An sc of 1 is the code GetRoomStatusSummaryData counts as occupied, so a status change
        // is refused for such a room before any request is sent.
        if (SelectedRoomStatus.sc == 1)
        {
            await View.ShowError(L.Text["当前房间处入住状态,不能修改房态"], "Error");
            return;
        }

        // The server identifies the room by its name rn in the URL path, not by Id.
        res = await _httpClient.PostAsync<bool>($"/Api/RoomInfo/ChangeToVacantDirty/{SelectedRoomStatus.rn}");
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors, "Error");
            return;
        }

    }

    //房态维护->变净房
    [ObservableProperty]
    private bool _MenuChangeToVacantCleanIsEnabled;
    [ObservableProperty]
    private Visibility _MenuChangeToVacantCleanVisibility;
    [RelayCommand]
    async Task MenuChangeToVacantClean()
    {
        if (!await HasPower(SysFunctionsConsts.更改房态))
        {
            return;
        }
        if (SelectedRoomStatus == null) return;
        ResultDto<bool> res = null;
        if (SelectedRoomStatus.sc == 1)
        {
            await View.ShowError(L.Text["当前房间处入住状态,不能修改房态"], "Error");
            return;
        }
        res = await _httpClient.PostAsync<bool>($"/Api/RoomInfo/ChangeToVacantClean/{SelectedRoomStatus.rn}");
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors, "Error");
            return;
        }

    }

    //房态维护->变坏房
    public bool IsBadRoomStatus(RoomStatusDto roomStatusDto)
    {
        // An occupied room (sc 1) counts as bad when any stay detail is missing: cc is 0 or null,
        // ci or co is null, or bn is empty. For example, sc 1 with cc 2, ci and co set and bn ""
        // gives true, and any sc other than 1 gives false.
        return roomStatusDto.sc == 1 && (roomStatusDto.cc == 0 || roomStatusDto.cc == null || roomStatusDto.ci == null || roomStatusDto.co == null || roomStatusDto.bn.IsNullOrEmpty());
    }

    public async Task ProcessBadRoomStatus(RoomStatusDto roomStatusDto)
    {
        // Only errors are shown, and the local DTO is left unchanged.
        var res = await _httpClient.PostAsync<bool>($"/Api/RoomInfo/ProcessBadRoomStatus/{roomStatusDto.rn}");
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors, "Error");
        }
    }

    //房态维护->刷新房间信息
    [ObservableProperty]
    private bool _MenuRefreshRoomIsEnabled;
    [ObservableProperty]
    private Visibility _MenuRefreshRoomVisibility;
    [RelayCommand]
    async Task MenuRefreshRoom()
    {
        if (SelectedRoomStatus == null) return;
        // LikeSearchRoomName set to false asks for a match on the whole room name rather than a
        // partial one.
        var getRoomStatusDto = new GetRoomStatusDto() { LikeSearchRoomName = false, RoomName = SelectedRoomStatus.rn };
        var res = await _httpClient.PostJsonAsync<GetRoomStatusDto, List<RoomStatusDto>>(
            $"/Api/RoomInfo/GetRoomStatusData"
            , getRoomStatusDto);
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors, "Error");
            return;
        }

        // The match is by Id, so an empty result or one holding other rooms leaves the selection
        // untouched.
        RoomStatusDto selectedRoomStatus = res.Data.FirstOrDefault(r => r.Id == SelectedRoomStatus?.Id);
        if (selectedRoomStatus == null)
        {
            return;
        }
        // The fields are copied into the selected object instead of replacing it, so the instance
        // held in the grouped collection keeps its identity and refreshes its display data.
        CopyRoomStatusData(selectedRoomStatus, SelectedRoomStatus);
    }
}
