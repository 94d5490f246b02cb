/*
 * Backs a window for adding a building layer. On load it asks the server for the highest existing
 * layer and proposes the next three-digit code. The bound fields decide whether OK is enabled, and
 * OK posts them as a BuildingLayer to the create endpoint. The window closes only when that call
 * succeeds, and failed calls show their errors in the view.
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

public partial class CreateViewModel : ViewModelBase
{
    private readonly HttpClient _httpClient;

    #region  构造函数
    public CreateViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
        // Sets the backing field directly, so the window opens with building "001" already filled
        // in.
        buildingCode = "001";  // 默认值
    }

    #endregion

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
    /// When the layer code box loses focus, the code is left-padded to three digits and copied into
    /// the name, so "7" becomes "007" for both; any name typed earlier is overwritten.
    /// </summary>
    public System.Windows.RoutedEventHandler LayerCodeLostFocus => (_, _) => { LayerCode = LayerCode?.PadLeft(3, '0'); LayerName = LayerCode; };

    /// <summary>
    /// 窗体Load事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        var result = await HttpClientExtension.PostAsync<BuildingLayer>(_httpClient, "/Api/BuildingLayer/ReadMax");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, $"Error");
            return;
        }

        // With no existing layer the code starts at "001"; otherwise the maximum code is
        // incremented, so a stored "012" becomes "013", and the name follows it.
        LayerCode = result.Data == null ? "001" : result.Data?.LayerCode.ToInt(0).Add(1).PadLeft(3, '0');
        LayerName = LayerCode;
    }

    #region 异步命令属性

    //确认命令
    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using Loading? loading = this.ShowLoading("Loading");
        BuildingLayer? request = ObjectCopyHelper.MapTo<BuildingLayer>(this);
        ResultDto<int>? result = await _httpClient.PostJsonAsync<BuildingLayer, int>("/Api/BuildingLayer/Create", request);
        if (!result.Succeeded)
        {
            // On failure the window stays open with the entered values, so the user can correct
            // them and retry.
            _ = await View.ShowError(result.Errors, $"Error");
            return;
        }

        View.Close();
    }

    //确认是否可用
    private bool CanOk() => BuildingCode.IsNotNullOrEmpty() && LayerCode.ToInt(0)>0 && LayerCode.ToInt(0) <= 254 && LayerName.IsNotNullOrEmpty();

    #endregion
}
