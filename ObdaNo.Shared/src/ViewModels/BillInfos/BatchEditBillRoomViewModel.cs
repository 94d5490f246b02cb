/*
 * Lets the user choose which fields to change in a batch edit: up to two areas and a card count,
 * each switched on by its own checkbox. On load it reads the system configuration, which decides
 * whether the two area pickers are enabled, and fills the area list from the server. OkAsync
 * checks that something was ticked and that every ticked area has a selection. It then closes the
 * dialog with a positive result, leaving the chosen values on the view model's properties.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class BatchEditBillRoomViewModel(
    HttpClient httpClient,
    SystemConfigService systemConfigService) : ViewModelBase
{
    [ObservableProperty]
    public partial ObservableCollection<AreaInfoDto> AreaInfos { set; get; } = [];
    [ObservableProperty]
    public partial bool Area1IsEnabled { set; get; }
    [ObservableProperty]
    public partial bool Area1IsChecked { set; get; }
    [ObservableProperty]
    public partial AreaInfoDto? SelectedArea1Info { set; get; }
    [ObservableProperty]
    public partial bool Area2IsEnabled { set; get; }
    [ObservableProperty]
    public partial bool Area2IsChecked { set; get; }
    [ObservableProperty]
    public partial AreaInfoDto? SelectedArea2Info { set; get; }
    [ObservableProperty]
    public partial bool MakeCardCountIsChecked { set; get; }
    /// <summary>
    /// Starts at 2 and is only validated when it is used, so an unticked count keeps this default.
    /// </summary>
    [ObservableProperty]
    public partial int MakeCardCount { set; get; } = 2;
    public Domain.Shared.SystemConfig SystemConfig { set; get; } = null!;
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        SystemConfig = await systemConfigService.GetConfigAsync();
        // A null System_UseArea becomes false, so both area pickers stay disabled unless the
        // setting is explicitly true.
        Area1IsEnabled = SystemConfig.System_UseArea.GetValueOrDefault();
        Area2IsEnabled = SystemConfig.System_UseArea.GetValueOrDefault();
        var resultDto = await httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
        if (!resultDto.Succeeded)
        {
            // On failure AreaInfos is left unchanged, which on first load means the pickers show
            // an empty list.
            await View.ShowError(resultDto.Errors!);
            return;
        }
        // Clearing before adding replaces the list, so loading again does not duplicate areas.
        AreaInfos.ClearAll().AddRange(resultDto.Data!.ToArray());
    }
    #region 批量修改用户可开区域
    [RelayCommand]
    private async Task OkAsync()
    {
        // At least one of the three checkboxes must be ticked.
        if (!Area1IsChecked && !Area2IsChecked && !MakeCardCountIsChecked)
        {
            await View.ShowError((L.Text["请选择要更新的内容"]));
            return;
        }
        // A selection is only required for an area whose checkbox is ticked.
        if (Area1IsChecked)
        {
            if (SelectedArea1Info is null)
            {
                await View.ShowError(
                    L.Text["请选择可开区域1"]);
                return;
            }
        }
        if (Area2IsChecked)
        {
            if (SelectedArea2Info is null)
            {
                await View.ShowError(
                    L.Text["请选择可开区域2"]);
                return;
            }
        }
        // Reached only after every check has passed.
        View.DialogResult = true;
    }
    #endregion
}
