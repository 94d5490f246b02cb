/*
 * Collects optional new values for a batch room update (floor, room type, price and remark) and
 * posts them as one request. On load it fills the remark list locally, then fetches floors and
 * then room types from the server, appending them to collections created in the constructor. The
 * confirm command copies the current selections into the shared BatchUpdateRoomInfoDto, where any
 * unselected field becomes null, and sends it. The window closes only when the server reports
 * success. Price edits are clamped as they happen, so the value sent is either null or between 0
 * and 1,000,000.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Dtos.RoomType;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Furion.UnifyResult;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Windows;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

/// <summary>
///     批量更新 ViewModel
/// </summary>
public partial class BatchUpdateViewModel : ViewModelBase
{
    #region Property & Fields

    private readonly HttpClient _httpClient;
    private readonly RoomRemark _roomRemark;

    /// <summary>
    ///     批量更新 Dto
    /// </summary>
    public BatchUpdateRoomInfoDto BatchUpdateRoomInfoDto { get; set; }

    /// <summary>
    ///     楼层集合
    /// </summary>
    [ObservableProperty] private ObservableCollection<AreaInfoDto> _areaInfos;

    /// <summary>
    ///     选中的楼层
    /// </summary>
    [ObservableProperty] private AreaInfoDto _selectedAreaInfo;

    /// <summary>
    ///     房间类型
    /// </summary>
    [ObservableProperty] private ObservableCollection<RoomTypeDto> _roomTypes;

    /// <summary>
    ///     选中的RoomType
    /// </summary>
    [ObservableProperty] private RoomTypeDto _selectedRoomType;

    /// <summary>
    ///     房间收费
    /// </summary>
    [ObservableProperty] private decimal? _roomPrice;

    /// <summary>
    ///     属性备注
    /// </summary>
    [ObservableProperty] private List<SysType> _remarks;

    /// <summary>
    ///     选中的备注
    /// </summary>
    [ObservableProperty] private string _selectedRemark;

    #endregion

    #region Constructors

    public BatchUpdateViewModel(HttpClient httpClient, RoomRemark roomRemark)
    {
        _httpClient = httpClient;
        _roomRemark = roomRemark;

        // The collections are created once here and only appended to afterwards, so bindings keep
        // the same instances.
        BatchUpdateRoomInfoDto = new BatchUpdateRoomInfoDto();
        AreaInfos = new ObservableCollection<AreaInfoDto>();
        RoomTypes = new ObservableCollection<RoomTypeDto>();
        Remarks = new List<SysType>();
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
        // Remarks come from the injected RoomRemark without a request, so they are ready before
        // the two server calls. Floors are awaited before room types, and a failed floor read
        // shows its error but does not stop the room type read.
        ReadRemark();
        await ReadAreaInfo();
        await ReadRoomType();
    }

    /// <summary>
    ///     读取属性备注
    /// </summary>
    public void ReadRemark()
    {
        // The first entry, with code -1 and an empty name, sits ahead of the real remarks; each
        // call appends again without clearing the list.
        Remarks.Add(new SysType
        {
            TypeCode = -1,
            TypeName = ""
        });
        Remarks.AddRange(_roomRemark.Items);
    }

    /// <summary>
    ///     读取房间类型
    /// </summary>
    /// <returns></returns>
    public async Task ReadRoomType()
    {
        var result = await _httpClient.PostAsync<List<RoomTypeDto>>("/Api/RoomType/ReadAll");
        // On failure the errors are shown and RoomTypes keeps what it had; Data is read only after
        // a successful result.
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        RoomTypes.AddRange(result.Data.ToArray());
    }

    /// <summary>
    ///     读取楼层数据
    /// </summary>
    /// <returns></returns>
    public async Task ReadAreaInfo()
    {
        var result = await _httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        AreaInfos.AddRange(result.Data.ToArray());
    }

    /// <summary>
    ///     确认 Command
    /// </summary>
    [RelayCommand]
    private async Task OkAsync()
    {
        // The nested checks reject the request only when all four inputs are unset: no floor, no
        // room type, no price and a null remark. Any one of them set is enough to continue.
        if (SelectedAreaInfo == null && SelectedRoomType == null)
            if (!RoomPrice.HasValue && SelectedRemark == null)
            {
                await View.ShowError(L.Text["请指定要更新的内容"], "Error");
                return;
            }

        // The null-conditional reads leave a field null when nothing is selected, so choosing only
        // a price sends a null area and a null room type.
        BatchUpdateRoomInfoDto.Area1 = SelectedAreaInfo?.AreaCode;
        BatchUpdateRoomInfoDto.RoomTypeId = SelectedRoomType?.Id;
        BatchUpdateRoomInfoDto.RoomPrice = RoomPrice;
        BatchUpdateRoomInfoDto.Remark = Remarks.GetRemark(SelectedRemark);

        // The loading indicator is disposed when the method returns, so it covers the request and
        // any error dialog shown after it.
        using var _ = this.ShowLoading("Loading");
        var result = await _httpClient.PostJsonAsync<BatchUpdateRoomInfoDto, int>("/Api/RoomInfo/BatchUpdate",
            BatchUpdateRoomInfoDto);
        // On failure the window stays open with the selections intact, so the user can confirm
        // again.
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        ((Window)View).Close();
    }

    /// <summary>
    ///     改变房价事件
    /// </summary>
    /// <param name="oldValue">改变前</param>
    /// <param name="newValue">改变后</param>
    partial void OnRoomPriceChanged(decimal? oldValue, decimal? newValue)
    {
        // Assigning RoomPrice inside its own change handler raises the handler again with the
        // clamped value, which then passes both checks. For example, -5 becomes 0 and 2,500,000
        // becomes 1,000,000; null compares false to both bounds and is left unchanged.
        const int max = 1000000; // 最大值
        // 如果小于0 则置为0
        if (RoomPrice < 0) RoomPrice = 0;

        // 如果大于最大值 则置为最大值
        if (RoomPrice > max) RoomPrice = max;
    }

    #endregion
}
