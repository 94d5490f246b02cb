/*
 * Edits one existing room type. Loaded reads the record whose Id was set beforehand, copies it
 * into this view model and turns its stored remark into the display form. OkAsync copies the view
 * model back into a RoomType, converts the selected remark back and posts the update. CanOk
 * decides whether the OK command is enabled, and each input property marked with
 * NotifyCanExecuteChangedFor re-runs that check whenever it changes.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomTypes;

public partial class UpdateViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private readonly HttpClient _httpClient;

    public UpdateViewModel(HttpClient httpClient, RoomRemark roomRemark)
    {
        _httpClient = httpClient;
        // 65535 equals ushort.MaxValue, the highest count CanOk accepts, so this default is valid
        // until a record is loaded over it.
        MaxCardCount = 65535;
        Remarks = roomRemark?.Items;
    }

    /// <summary>
    /// Id must be assigned before Loaded runs. It is not observable, and Loaded uses it to build
    /// the read path.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 房型编码
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string typeCode;

    /// <summary>
    /// 房型名称
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string typeName;

    /// <summary>
    /// 价格
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private decimal? roomPrice;

    /// <summary>
    /// 确认价格按钮风格
    /// </summary>
    [ObservableProperty]
    private Visibility roomPriceVisibility;

    /// <summary>
    /// 最大卡片数量
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private int? maxCardCount;

    /// <summary>
    /// 确认卡片数量按钮风格
    /// </summary>
    [ObservableProperty]
    private Visibility maxCardCountVisibility;

    /// <summary>
    /// 制卡默认数量
    /// </summary>
    [ObservableProperty]
    private int? defaultMakeCard;

    /// <summary>
    /// 备注列表
    /// </summary>
    [ObservableProperty]
    private List<global::Domain.Shared.SysType> remarks;

    /// <summary>
    /// 选择的备注
    /// </summary>
    [ObservableProperty]
    private string selectedRemark;
    
    /// <summary>
    /// 视图加载完毕，页面元素都下载，在Loaded事件中实现
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        using var loading = View.ShowLoading("Loading");

        // For an Id of 7 the request goes to "/Api/RoomType/Read/7".
        var result = await _httpClient.PostAsync<RoomType>("/Api/RoomType/Read" + "/" + Id);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            // On a failed read the form keeps its constructor defaults.
            return;
        }

        ObjectCopyHelper.CopyTo(result.Data, this);

        // The raw stored remark is translated for display here, and OkAsync converts the selection
        // back with Remarks.GetRemark.
        SelectedRemark = result.Data.Remark.TranslateL();
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading("Loading");
       
        // The mapped object carries the current field values, but the remark is overwritten on the
        // next line because the selected text is a display value.
        var roomType = ObjectCopyHelper.MapTo<RoomType>(this);
        roomType.Remark = Remarks.GetRemark(SelectedRemark);

        var result = await _httpClient.PostJsonAsync<RoomType, int>("/Api/RoomType/Update", roomType);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error"); 
            return;
        }

        ((Window)View).Close();
    }

    /// <summary>
    /// 是否可以确定
    /// </summary>
    private bool CanOk()
    {
        // An empty code or name disables OK.
        if( TypeCode.IsNullOrEmpty() || TypeName.IsNullOrEmpty() ) return false;

        // The price must lie between 0 and 1,000,000 inclusive, so 1,000,000.00 passes and
        // 1,000,000.01 fails.
        if (RoomPrice is null || RoomPrice < 0.0m || RoomPrice > 1000000.0m) return false;

        // The card count must lie between 0 and 65535 inclusive, so 65536 fails and null also
        // disables OK.
        if (MaxCardCount is null || MaxCardCount < 0 || MaxCardCount > ushort.MaxValue) return false;

        return true;
    }
}
