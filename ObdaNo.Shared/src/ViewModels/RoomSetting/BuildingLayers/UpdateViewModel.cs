/*
 * Backs a window for editing an existing building layer. On load it fetches the record by Id and
 * copies its values onto the bound fields, and OK posts the edited fields as a BuildingLayer to
 * the update endpoint. Both calls show server errors in the view. A failed load also closes the
 * window, while a failed save leaves it open.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Loading = WinWpf.Shared.Controls.Loading;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.BuildingLayers;

public partial class UpdateViewModel : ViewModelBase
{
    private readonly HttpClient _httpClient;

    #region  构造函数
    public UpdateViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    #endregion

    /// <summary>
    /// Must be set before the window loads, because Loaded appends it to the read path; for
    /// example, Id 5 requests /Api/BuildingLayer/Read/5.
    /// </summary>
    public int Id { get; set; }

    //建筑代码
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? buildingCode;

    //楼层代码
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? layerCode;

    //楼层名称
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? layerName;

    //备注
    [ObservableProperty]
    private string? remark;

    /// <summary>
    /// 窗体Load事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        using Loading? loading = View.ShowLoading("Loading");
        var result = await _httpClient.PostAsync<BuildingLayer>($"{"/Api/BuildingLayer/Read"}/{Id}");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, $"Error");
            // Closing here keeps the user from editing a record that could not be read.
            View.Close();
            return;
        }
        // Copies the fetched record onto this view model so the window shows the stored values.
        result.Data.CopyTo(this);
    }

    #region 异步命令属性

    //确认命令
    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using Loading? loading = this.ShowLoading("Loading");
        BuildingLayer? request = ObjectCopyHelper.MapTo<BuildingLayer>(this);
        ResultDto<int>? result = await _httpClient.PostJsonAsync<BuildingLayer, int>("/Api/BuildingLayer/Update", request);
        if (!result.Succeeded)
        {
            _ = await View.ShowError(result.Errors, $"Error");
            return;
        }

        View.Close();
    }

    //确认是否可用
    private bool CanOk() => BuildingCode.IsNotNullOrEmpty() && LayerCode.ToInt(0) > 0 && LayerCode.ToInt(0) <= 254 && LayerName.IsNotNullOrEmpty();

    #endregion
}
