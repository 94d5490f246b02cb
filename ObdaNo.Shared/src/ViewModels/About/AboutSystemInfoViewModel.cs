/*
 * Gathers the version, reader and connectivity details shown on an about page when its view loads.
 * Loaded fills the observable properties in turn: the system config, the client and DLL file
 * versions, lock SDK client info, the reader connection state from the shared ClientVar, cloud
 * reachability, and finally the server version from an HTTP call. A lookup that reports failure
 * falls back to "N/A", but an exception stops the remaining steps and shows an error dialog.
 * OpenUrl opens a link through the shell and falls back to a cmd start command if that throws.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Services;
using ObdaNo.Domain.Shared;
using WinWpf.Shared.ViewModels.Base;
using System.Net.Http;
using WinWpf.Shared.Extensions;
using Application.Contracts.Dtos;
using Furion.Localization;
using Furion.UnifyResult;
using Z.ExtensionMethods.VB;
using Infrastructure.Shared.Helpers;
using LockSDK.Service;
using LockSDK.Api;
using Infrastructure.Shared.Models;
using System.Diagnostics;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.About;

public partial class AboutSystemInfoViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{

    private readonly SystemConfigService _systemConfigService;
    [ObservableProperty]
    SystemConfig? _SystemConfig;



    [ObservableProperty]
    string? _ClientName;

    [ObservableProperty]
    string? _ClientVersionNo;

    [ObservableProperty]
    string? _ServerVersionNo;

    [ObservableProperty]
    string? _LockSdkVersion;

    [ObservableProperty]
    string? _RF57SVersion;

    [ObservableProperty]
    string? _RF50SVersion;

    [ObservableProperty]
    string? _RegisterMode;

    [ObservableProperty]
    string? _EncryptMode;

    [ObservableProperty]
    string? _SupportCardFamily;

    [ObservableProperty]
    string? _M1Sector;


    /// <summary>
    /// Both indicators of each visibility pair start hidden, so nothing shows until Loaded sets
    /// exactly one of them.
    /// </summary>
    [ObservableProperty]
    Visibility _AccessibleVisibility = Visibility.Hidden;

    [ObservableProperty]
    Visibility _NotAccessibleVisibility = Visibility.Hidden;

    [ObservableProperty]
    Visibility _ConnectedVisibility = Visibility.Hidden;

    [ObservableProperty]
    Visibility _DisConnectedVisibility = Visibility.Hidden;

    [ObservableProperty]
    string? _AppFwVersion;

    private readonly HttpClient _httpClient;

    private readonly LockSdkDllService _lockSdkDllService;

    private readonly ClientVar _clientVar;
    private readonly ObdanoCloudServices _obdanoCloudServices;
    public AboutSystemInfoViewModel(SystemConfigService systemConfigService, HttpClient httpClient, LockSdkDllService lockSdkDllService, ClientVar clientVar, ObdanoCloudServices obdanoCloudServices)
    {
        _systemConfigService = systemConfigService;
        _httpClient = httpClient;
        _lockSdkDllService = lockSdkDllService;
        _clientVar = clientVar;
        _obdanoCloudServices = obdanoCloudServices;
    }
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The loading indicator is disposed when the try block exits, so it also closes when a
            // later step throws.
            using var loading = this.ShowLoading("Loading");
            SystemConfig = await _systemConfigService.GetConfigAsync();
            ClientName = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;
            // If no entry assembly is found, the null version concatenates as an empty string and
            // the field shows just "V".
            ClientVersionNo = "V" + System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
            LockSdkVersion = $"V" + FileHelper.GetVersionInfo(AppContext.BaseDirectory + "\\dlls\\LockSDK.dll");
            RF57SVersion = $"V" + FileHelper.GetVersionInfo(AppContext.BaseDirectory + "\\dlls\\RF57S.dll");
            RF50SVersion = $"V" + FileHelper.GetVersionInfo(AppContext.BaseDirectory + "\\dlls\\RF50S.dll");

            // A status of 0 from the client info call triggers a second read through
            // ReadSystemPasEx. Only the result of whichever call ran last is used below.
            var result = await _lockSdkDllService.LSN_GetClientInfo();
            if (result.Status == 0) result = await _lockSdkDllService.LSN_ReadSystemPasEx(1, "SYSTEM_PASSWORD");
            // Only status 1 with data present fills the four card fields. Any other outcome sets
            // all four to "N/A".
            if (result.Status == 1 && result.Data.HasValue)
            {
                RegisterMode = result.Data.Value.RegisterMode == 1 ? L.Text["新注册方式"] : L.Text["旧注册方式"];
                EncryptMode = result.Data.Value.EncryptMode == 1 ? L.Text["新加密方式"] : L.Text["旧加密方式"];
                // Pads the sector number to two digits, for example 5 becomes "05" and 12 stays
                // "12".
                M1Sector = result.Data.Value.M1Sector.ToString().PadLeft(2, '0');
                var lstSupportCardFamily = new List<string>();

                if (_clientVar.ReaderType == ReaderType.Hfd)
                {
                    if (result.Data.Value.EnableM1 == 0) lstSupportCardFamily.Add("MF1");
                    if (result.Data.Value.EnableULA == 1) lstSupportCardFamily.Add("Ultralight");
                }
                else if (_clientVar.ReaderType == ReaderType.Lfd)
                {
                    lstSupportCardFamily.Add("T5557");
                }
                // For example, MF1 and Ultralight join as "MF1、Ultralight". An empty list, as with
                // a reader type other than Hfd or Lfd, shows the localized text for none.
                SupportCardFamily = lstSupportCardFamily.Count > 0 ? string.Join("、", lstSupportCardFamily) : L.Text["无"];
            }
            else
            {
                RegisterMode = "N/A";
                EncryptMode = "N/A";
                M1Sector = "N/A";
                SupportCardFamily = "N/A";
            }
            // Only a true value counts as connected. The firmware version may still be null if
            // ReaderInfo is absent.
            if ((_clientVar.ReaderConnected) == true)
            {
                ConnectedVisibility = Visibility.Visible;
                DisConnectedVisibility = Visibility.Hidden;
                AppFwVersion = _clientVar.ReaderInfo?.appFwVersion;
            }
            else
            {
                ConnectedVisibility = Visibility.Hidden;
                DisConnectedVisibility = Visibility.Visible;
                AppFwVersion = "N/A";
            }


            if (await _obdanoCloudServices.CanAccessObdanoCloudServer())
            {
                AccessibleVisibility = Visibility.Visible;
                NotAccessibleVisibility = Visibility.Hidden;
            }
            else
            {
                AccessibleVisibility = Visibility.Hidden;
                NotAccessibleVisibility = Visibility.Visible;
            }



            // Runs last, so an exception in any earlier step leaves ServerVersionNo unset.
            var responseMessage = await _httpClient.PostAsync<string>("/Api/ServerInfo/GetVersionNo");
            if (!responseMessage.Succeeded) ServerVersionNo = "N/A";
            else ServerVersionNo = "V" + responseMessage.Data;

        }
        catch (Exception ex)
        {
            // Properties assigned before the exception keep their values, and later ones keep
            // their previous or default values.
            await ViewModelBaseExtend.ShowError(View, ex.Message, "Error");
        }
    }

    [RelayCommand]
    public async Task OpenUrl(string url)
    {

        try
        {
            ProcessHelper.Start(new ProcessStartInfo(url) { UseShellExecute = true, Verb = "runas" });
        }
        catch (Exception)
        {
            // Reached only when the shell start throws. The cmd path then runs with the URL
            // re-serialized from the parsed Uri.
            try
            {
                // A URL that is not absolute ends the command silently, with no error shown.
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return;

                var result = CmdHelper.ExecuteCmd($"start \"\" \"{uri.AbsoluteUri}\"");
                if (result.error.IsNotNullOrEmpty())
                {
                    await ViewModelBaseExtend.ShowError(View, result.error, "Error");
                }

            }
            catch (Exception ex)
            {
                await ViewModelBaseExtend.ShowError(View, ex.Message, "Error");
            }


        }


    }

}
