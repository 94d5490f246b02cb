/*
 * Clears data on the server after three checks: the user's permission for function 46, a ticked
 * ClearReplaceNo box and a Yes to a warning that suggests a backup first. The result is shown to
 * the user as the server's message or its errors. HasPower is shared by Loaded, which swaps in the
 * no-access page, and by Clear, which simply stops.
 */
using System.Text.Json;

using Application.Contracts.Dtos;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Application.Contracts.Dtos.DataManagers;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;

using Furion.Localization;

using MahApps.Metro.Controls;

using WinWpf.Shared.Extensions;
using static WinWpf.Shared.ViewModels.Base.UserControlViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.DataManager;

public partial class DataClearViewModel(HttpClient httpClient, SysPowerServices sysPowerServices) : UserControlViewModelBase
{
   
    private readonly HttpClient _httpClient = httpClient;

    [ObservableProperty]
    bool clearReplaceNo = false;
    /// <summary>
    /// Asks sysPowerServices for the given function, or 46 when none is passed; on failure it shows
    /// the errors unless showError is false, then returns false.
    /// </summary>
    async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        var result = await sysPowerServices.GetPower(funcID ?? 46);
        if (result.Succeeded)
            return true;
        else
        {
            if (showError)
                await View.ShowError(result.Errors, "Error");
            return false;
        }
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
        }
    }

    /// <summary>
    /// 清理数据
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task Clear()
    {
        
        // Permission is checked again on every click, not only on load, so Clear does nothing for
        // a user who lacks it.
        if (!await HasPower())
            return;

        // The POST carries no body, so this flag only gates the request: unticked means the
        // request is never sent.
        if(!ClearReplaceNo)
        {
            await this.ShowError(L.Text["请勾选要清理的内容"], "Error");
            return;
        }
     
        if (await this.ShowConfirm(L.Text["清除数据之前建议备份数据一次，真的要清除数据吗？"])!= System.Windows.Forms.DialogResult.Yes)
            return;

        // The loading indicator lives until the method returns, so it also covers the error path.
        using var loading = this.ShowLoading(L.Text["正在清理数据..."]);
        var result = await _httpClient.PostAsync<bool>("/Api/DatabaseBackupLog/DataClear");
        if (!result.Succeeded)
        {
            await this.ShowError(result.Errors, "Error");
            return;
        }
        await this.ShowInfo(result.Message, "Information");
    }
}
