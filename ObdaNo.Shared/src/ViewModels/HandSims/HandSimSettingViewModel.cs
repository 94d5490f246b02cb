/*
 * Reads the stored handheld password when the view loads, and on confirmation configures the
 * connected handheld through the lock SDK, can send it an empty room list, and saves the password
 * through the HTTP API before closing the view. OkAsync runs these steps in order and stops at the
 * first failure after showing an error. So an SDK failure leaves the password unsaved, and a
 * config already sent is kept even if a later step fails.
 */
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Api;
using LockSDK.Api.Models;
using LockSDK.Service;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Services;
using Furion;
using Furion.Localization;
using System.Net.Http.Json;
using Application.Contracts.Dtos;
using WinWpf.Shared.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace ObdaNo.Shared.ViewModels.HandSims;
/// <summary>
/// 手持机设置
/// </summary>
public partial class HandSimSettingViewModel : ViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SystemConfigService systemConfigService;
    private readonly ClientVar clientVar;
    private readonly LockSdkDllService lockSdkDllService;

    [ObservableProperty]
    private string handSimPswd;

    [ObservableProperty]
    private bool isMakeCardIsEnabled;

    [ObservableProperty]
    private bool isMakeCard;

    [ObservableProperty]
    private bool isClearRoomIsEnabled;

    [ObservableProperty]
    private bool isClearRoom;

    public HandSimSettingViewModel(HttpClient httpClient,
        SystemConfigService systemConfigService,
        ClientVar clientVar,
        LockSdkDllService lockSdkDllService) 
    {
        this.httpClient = httpClient;
        this.systemConfigService = systemConfigService;
        this.clientVar = clientVar;
        this.lockSdkDllService = lockSdkDllService;
    }

    /// <summary>
    /// Each enable flag is flipped, and an option that becomes disabled also has its checked value
    /// cleared, so OkAsync never acts on an option that is disabled.
    /// </summary>
    [RelayCommand]
    public void Toggle()
    {
        IsMakeCardIsEnabled = !IsMakeCardIsEnabled;
        if (!IsMakeCardIsEnabled)
        {
            IsMakeCard = false;
        }
        IsClearRoomIsEnabled = !IsClearRoomIsEnabled;
        if (!IsClearRoomIsEnabled)
        {
            IsClearRoom = false;
        }
    }

    /// <summary>
    /// 系统设置
    /// </summary>
    public SystemConfig SystemConfig { get; set; }

    /// <summary>
    /// ViewModel加载时
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // HandSimPswd stays null until this load finishes; OkAsync treats null as an empty
        // password.
        SystemConfig = await systemConfigService.GetConfigAsync();
        HandSimPswd = SystemConfig.System_HandSimPswd;        
    }

    [RelayCommand]
    private async Task OkAsync()
    {
        // The using declaration disposes the loading indicator on every return path, including
        // each early error return.
        using var loading = this.ShowLoading();
        // The check is against true, so a false connection flag and a null one both stop here
        // before any SDK call.
        if (clientVar.HandSimConnected != true)
        {
            await this.View.ShowError(L.Text["手持机未连接"], "Error");
            return;
        }

        // The same password value is sent to the handheld here and saved to the server at the end,
        // so both always receive the same string.
        var info = new HANDSIM_INFO()
        {
            opeatorPassword = HandSimPswd ?? "",
            iPara1 = 0
        };
        if (IsMakeCard)
        {
            // iPara1 is 0 unless make-card is checked, in which case it becomes 0x0100.
            info.iPara1 = 0x0100;
        }
        var result = await lockSdkDllService.LS_HandsimConfig(5, info);
        if (result.Status == FurionStatusCode.Error)
        {
            await this.View.ShowError(result.Message.TranslateErrorX(), "Error");
            return;
        }
        if (IsClearRoom)
        {
            // The IsMakingCard flag is raised only around the room download and lowered as soon as
            // the call returns.
            clientVar.IsMakingCard = true;
            // The clear-room option is carried out by downloading a zero-length room array.
            var dataResult = await lockSdkDllService.LS_DownloadRoomData(Array.Empty<ROOM_INFO>());
            clientVar.IsMakingCard = false;
            if (dataResult.Status == FurionStatusCode.Error)
            {
                await this.View.ShowError(dataResult.Message.TranslateErrorX(), "Error");
                return;
            }
        }
        // The variable is saved under group "System" with the name "HandSimPswd", taken from
        // nameof.
        var sysVar = new SysVarDefine() { GroupID = "System", VarName = nameof(HandSimPswd), VarValue = info.opeatorPassword, Remark = "update HandSimPswd" };
        var saveResult = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", sysVar);
        if (!saveResult.Succeeded)
        {
            await this.View.ShowError(saveResult.Errors, "Error");
            return;
        }
        await View.ShowInfo(L.Text["设置成功"], "Information");
        View.Close();
    }
}
