/*
 * Holds the bindable state of the room status view: hint text, the selected room, the grouped room
 * data and its empty-state visibility, the context-menu state, the remark, price-type and
 * bill-status lookup lists, and the bill rooms with their selection. Each field is turned by the
 * MVVM toolkit's ObservableProperty generator into a public property that raises change
 * notifications. The data and command parts of the class read and set these properties.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.DataEncryption;
using Furion.Localization;
using Furion.UnifyResult;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public partial class RoomStatusViewModel
{
    //房间信息提示
    [ObservableProperty]
    private Visibility _RoomInfoHintVisibility;

    [ObservableProperty]
    private string _RoomInfoHint;

    //当前选中的房间
    [ObservableProperty]
    private RoomStatusDto? _selectedRoomStatus;

    //房态分组数据
    [ObservableProperty]
    private ObservableCollection<ObservableGroup<string, RoomStatusDto>> _roomStatusGroupData = [];

    /// <summary>
    /// Visible when the grouped data is empty.
    /// </summary>
    [ObservableProperty]
    private Visibility _roomStatusGroupDataVisibility = Visibility.Collapsed;

    //房态右键菜单是否打开
    [ObservableProperty]
    private bool _roomStatusContextMenuIsOpen;

    //房间备注
    [ObservableProperty]
    private ObservableCollection<SysType> _remarks = [];
    /// <summary>
    /// GetRoomStatusData passes this value through Remarks.GetRemark and sends the result as the
    /// Remark filter.
    /// </summary>
    [ObservableProperty]
    private string? _selectedRemark;

    //计价方式
    [ObservableProperty]
    private ObservableCollection<SysType> _calcPriceTypes = [];

    //账单状态
    [ObservableProperty]
    private ObservableCollection<SysType> _billStatus = [];

    [ObservableProperty]
    private Visibility _billRoomsVisibility = Visibility.Collapsed;

    //结算房间
    [ObservableProperty]
    private ObservableCollection<BillRoomDto> _billRooms = [];

    //选中的结算房间
    [ObservableProperty]
    private BillRoomDto? _selectedBillRoom;

    [ObservableProperty]
    private Visibility _MenuChangeToVacantDirtyVisibility;

}
