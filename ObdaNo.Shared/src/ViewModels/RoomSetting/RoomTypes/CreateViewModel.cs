/*
 * Drives a form for creating a room type. On load it asks the server for the highest existing type
 * and proposes the next type code. The OK command is enabled only while the code, name, price and
 * card count pass CanOk. When OK runs, it posts the new type, runs the Read callback, reloads the
 * next code and clears the form for another entry.
 */
using System.Windows;
using Domain.Shared;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Infrastructure.Shared.Extensions;
using WinWpf.Shared.Extensions;
using System.Net.Http;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Infrastructure.Shared.Helpers;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomTypes;

public partial class CreateViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private readonly HttpClient _httpClient;

    public CreateViewModel(HttpClient httpClient, RoomRemark roomRemark)
    {
        _httpClient = httpClient;
        RoomPrice = decimal.Zero;
        // 65535 is the largest value CanOk accepts, so a new form starts at that limit.
        MaxCardCount = ushort.MaxValue;
        // The remark choices come from the injected RoomRemark. SelectedRemark is later resolved
        // against them.
        Remarks = roomRemark.Items;
    }

    /// <summary>
    /// IOC使用的命令
    /// </summary>
    public Func<Task>? Read { get; set; }

    /// <summary>
    /// 类型编号
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? _typeCode;

    /// <summary>
    /// 类型名称
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? _typeName;

    /// <summary>
    /// 价格
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private decimal? _roomPrice;

    /// <summary>
    /// 价格显示
    /// </summary>
    [ObservableProperty]
    private Visibility _roomPriceVisibility;

    /// <summary>
    /// 房卡数
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private int? _maxCardCount;

    /// <summary>
    /// 房卡数显示
    /// </summary>
    [ObservableProperty]
    private Visibility _maxCardCountVisibility;

    /// <summary>
    /// 默认做卡数
    /// </summary>
    [ObservableProperty]
    private int? _defaultMakeCard;

    /// <summary>
    /// 备注
    /// </summary>
    [ObservableProperty]
    private List<SysType> _remarks;

    /// <summary>
    /// 选中的备注
    /// </summary>
    [ObservableProperty]
    private string? _selectedRemark;

    /// <summary>
    /// Loading
    /// </summary>
    /// <returns></returns>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var maxTypeResult = await _httpClient.PostAsync<RoomType>("/Api/RoomType/ReadMax");
        if (!maxTypeResult.Succeeded)
        {
            // On failure TypeCode keeps its previous value. After a save, that means it still
            // holds the code that was just used.
            await View.ShowError(maxTypeResult.Errors);
            return;
        }

        // A null result means no type exists yet, giving "RT1". Otherwise the highest Id plus one
        // is used, so Id 7 gives "RT8", with no zero padding.
        TypeCode = "RT" + ((maxTypeResult.Data is null ? 1 : maxTypeResult.Data.Id.Add(1)).ToString());
    }

    /// <summary>
    /// 确认
    /// </summary>
    /// <returns></returns>
    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        // The using declaration disposes the returned object on every exit path, including the
        // early return on error.
        using var loading = this.ShowLoading();
        RoomType roomType = this.MapTo<RoomType>();
        // Overwrites whatever MapTo set for Remark with the entry resolved from the selected
        // remark.
        roomType.Remark = Remarks.GetRemark(SelectedRemark);

        //保存
        var result = await _httpClient.PostJsonAsync<RoomType, int>("/Api/RoomType/Create", roomType);

        //失败
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        //刷新列表
        Read?.Invoke();
        // Passing nulls is possible because Loaded ignores sender and e. It re-reads the maximum
        // to propose the next code.
        await Loaded(null, null);
        // MaxCardCount is left unchanged. Clearing TypeName disables OK until a new name is typed.
        TypeName = string.Empty;
        RoomPrice = decimal.Zero;
        SelectedRemark = string.Empty;
    }

    /// <summary>
    /// 验证是否可以确认
    /// </summary>
    private bool CanOk()
    {
        // A null price or count fails its range pattern. For example, a price of 1000000 passes
        // and 1000000.01 fails.
        return TypeCode.IsNotNullOrEmpty()
               && TypeName.IsNotNullOrEmpty()
               && RoomPrice is >= decimal.Zero and <= 1000000
               && MaxCardCount is >= 0 and <= ushort.MaxValue;
    }

    #region Dispose

    /// <summary>
    /// 释放
    /// </summary>
    public override void Dispose()
    {
        //IOC使用的命令
        Read = null;

        // Read is cleared first so the view model drops the delegate supplied from outside.
        base.Dispose();
    }

    #endregion
}
