/*
 * Drives the authorization-card screen. On load it connects the card reader, starts one background
 * loop that polls the shared client state every 300 ms to update the on-screen hint, and loads the
 * system config to decide whether making a new card starts enabled. Reading a card takes one of
 * two reader paths: new-register readers use LSN_/TPN_ calls and older readers use LS_ calls. Both
 * paths end by posting the card flags, reader type and author key to the server's SysVarDefine
 * update endpoint and storing the key in ClientVar. Making or reissuing a card opens a dialog
 * whose view model gets MakeType 1 or 2 respectively, and Closed stops the loop through a flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards;
using ObdaNo.Shared.Views.SysManagement.AuthorizationCards;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using My.Extensions.Localization.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using ObdaNo.Shared.Extensions;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using ObdaNo.Shared.Services;
using LockSDK.Api.Models;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class AuthorizationCardViewModel : UserControlViewModelBase
{
    /// <summary>
    /// 临时锁
    /// </summary>
    private const string TempLockCode = "1011899778569788";
    private readonly CheckRewriterService _checkRewriterService;
    private readonly SystemConfigService _systemConfigService;
    private readonly ReaderService _readerService;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Shared client state: reader connection and info, the card currently seen, author key and
    /// user id. It is read by every command and written by Loaded and ReadAuthCard.
    /// </summary>
    private  readonly ObdaNo.Domain.Shared.ClientVar  _clientVar;

    /// <summary>
    /// Taken from the view's Tag in Loaded; when it is "CheckAuthorKey", a successful ReadAuthCard
    /// closes the view with DialogResult true.
    /// </summary>
    private string _caller;
    /// <summary>
    /// Stop flag checked once per loop pass, so the loop ends within about one 300 ms delay after
    /// Closed sets it.
    /// </summary>
    private bool _killCheckAuthCardTask;
    /// <summary>
    /// Lets Loaded start at most one polling loop; the loop sets it back to null when it exits.
    /// </summary>
    private Task? _checkAuthCardTask;

    /// <summary>
    /// Becomes true once the loop has read a card serial and issued TPN_Configuration, after which
    /// TryCallTpnConfiguration returns at once.
    /// </summary>
    private bool _isTry;

    [ObservableProperty] private ObdaNo.Domain.Shared.SystemConfig _systemConfig;

    /// <summary>
    /// Colour name for the hint: DarkGray while no authorization card is present, BlueViolet when
    /// one is.
    /// </summary>
    [ObservableProperty] private string _authCardForeground;

    [ObservableProperty] private string _readAuthCardInfo;

    /// <summary>
    /// True when the config holds no author key, or after the double-click unlock in
    /// EnableMakeNewAuthCard.
    /// </summary>
    [ObservableProperty] private bool _makeNewAuthCardIsEnabled;

    /// <summary>
    /// Recent EnableMakeNewAuthCard click times, pruned to a 3-second window on each click.
    /// </summary>
    private readonly List<DateTime> _clickTimes;

    public AuthorizationCardViewModel(CheckRewriterService checkRewriterService, SystemConfigService systemConfigService , ReaderService readerService , HttpClient httpClient , ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        _checkRewriterService = checkRewriterService;
        _systemConfigService = systemConfigService;
        _readerService = readerService;
        _httpClient = httpClient;
        _clientVar = clientVar;

        // Initial values shown until the loop's first pass replaces them.
        _authCardForeground = "DarkGray";
        _readAuthCardInfo = "Loading";
        _clickTimes = new List<DateTime>();
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        _caller = this.View.Tag?.ToString();

        await _checkRewriterService.ConnetReader();

        // On a missing reader it returns before starting the loop, so no polling runs and the
        // config is not loaded.
        if(!_clientVar.ReaderConnected.GetValueOrDefault() || _clientVar.ReaderInfo is not { } readerInfo)
        {
            View.ShowReaderNotConnectPage();

            await View.ShowError((string)L.Text["发卡机未连接"], "Error");
            return;
        }

        if (_checkAuthCardTask is null)
        {
            // StartNew with an async delegate returns Task<Task>; awaiting it yields the inner
            // loop task, which is stored without being awaited, so Loaded continues while the loop
            // runs.
            _checkAuthCardTask = await Task.Factory.StartNew(CheckAuthCardTask);
        }

        // 加载系统配置信息
        SystemConfig = await _systemConfigService.GetConfigAsync();

        // The key is copied into ClientVar so ReadAuthCard and MakeNewAuthCard can compare a card
        // against it; making a new card starts enabled only when no key is configured.
        _clientVar.AuthorKey = SystemConfig.System_AuthorKey;
        MakeNewAuthCardIsEnabled = SystemConfig.System_AuthorKey.IsNullOrEmpty();
    }

    public override Task Closed(object sender, EventArgs e)
    {
        _killCheckAuthCardTask = true;
        return base.Closed(sender, e);
    }

    private async Task CheckAuthCardTask()
    {
        while (true)
        {
            if (_killCheckAuthCardTask)
            {
                _checkAuthCardTask = null;
                break;
            }

            // A card type code of 0 is treated as an authorization card.
            if (_clientVar.CurrCardCode.IsNotNullOrEmpty() && _clientVar.CurrCardTypeCode == 0)
            {

                // The Length >= 8 guard keeps Substring(4, 4) in range; for example "12343357"
                // gives "3357", so the sample-lock message is shown.
                ReadAuthCardInfo = _clientVar.CurrCardInfo?.ClientCardClientNo is { Length: >= 8 } clientCardClientNo && clientCardClientNo.Substring(4, 4) == "3357"
                    ? (string)L.Text["检测到样锁授权卡"]
                    : (string)L.Text["检测到授权卡"];
                AuthCardForeground = "BlueViolet";
            }
            else
            {
                ReadAuthCardInfo = (string)L.Text["请出示授权卡"];
                AuthCardForeground = "DarkGray";

                // Only attempted while no authorization card is present.
                await TryCallTpnConfiguration();
            }

            await Task.Delay(300);
        }
    }

    private async ValueTask TryCallTpnConfiguration()
    {
        if (_isTry)
            return; // 只尝试执行一次

        // Applies only to an EL060B reader whose info reports the new register type.
        if (_clientVar is {ReaderType: ReaderType.EL060B , ReaderInfo: { } info }
            && info.IsNewRegisterX())
        {
            // 尝试读卡
            var readCardSn = _readerService.LSN_GetCardSnSync();
            // Status 1 with a non-empty serial means a card was read, and only then is the reader
            // configured.
            if (readCardSn.Status == 1 && readCardSn.Data.IsNotNullOrEmpty())
            {
                await _readerService.TPN_Configuration(_clientVar.ReaderType.ToInt(), 0);
                _isTry = true;
            }
        }
    }

    [RelayCommand]
    public async Task ReadAuthCard()
    {
        using var _ = this.ShowLoading((string)L.Text["正在读取授权卡..."]);

        if(!_clientVar.ReaderConnected.GetValueOrDefault() || _clientVar.ReaderInfo is not { } readerInfo)
        {
            await View.ShowError((string)L.Text["发卡机未连接"], "Error");
            return;
        }

        string authorKey;
        string sn;
        Result<CLIENT_INFO?> tpg;

        // New-register readers use the LSN_/TPN_ path; other readers use the LS_ path in the else
        // branch.
        if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
        {
            // EL060B
            tpg = await _readerService.LSN_ReadSystemPasEx(1, TempLockCode);

            if (tpg.Status == 0 || tpg.Data is null)
            {
                await View.ShowError((string)L.Text["读取授权卡失败"] + "(" + tpg.Message.TranslateErrorX() + ")", "Error");
                return;
            }

            var clientInfo = tpg.Data.Value;
            if (clientInfo.ClientCode.IsNullOrEmpty())
            {
                await View.ShowError((string)L.Text["无效的授权码"], "Error");
                return;
            }

            // This path checks the last four characters of ClientCode, whereas the polling loop
            // checks positions 4 to 7 of ClientCardClientNo.
            if (clientInfo.ClientCode.Right(4) == "3357")
            {
                //这是样锁授权卡
                if (await View.ShowConfirm((string)L.Text["此授权卡为样锁授权卡,是否继续?"], "Question") !=
                    System.Windows.Forms.DialogResult.Yes)
                    return;
            }

            // The author key is the client code followed by the hex form of the card's M1Sector.
            authorKey = clientInfo.ClientCode + tpg.Data.Value.M1Sector.ToHex();
            if (string.IsNullOrEmpty(authorKey))
            {
                await View.ShowError((string)L.Text["无效的授权码"], "Error");
                return;
            }

            // Replacing a different stored key needs the dialog confirmed and "888" typed exactly;
            // anything else aborts before anything is saved.
            if (_clientVar.AuthorKey.IsNotNullOrEmpty() && _clientVar.AuthorKey != authorKey)
            {
                InputBox t = new()
                {
                    Title = (string)L.Text["警告"],
                    Prompt = (string)L.Text["此授权卡与系统初始登记的不一致，如果更换，可能需要重新注册发卡机，如需继续操作在，请在下面输入888"],
                    PlaceHolder = "888",
                };
                if (await View.ShowContent(t, false) != System.Windows.Forms.DialogResult.Yes || t.Input != "888")
                    return;
            }

            #region 读授权卡中的锁初始化序列号

            // 先尝试临时锁号
            tpg = await _readerService.LSN_ReadSystemPasEx(0, TempLockCode);

            if (tpg.Status == 0 || tpg.Data is null)
            {
                await View.ShowError((string)L.Text["读取授权卡失败"] + "(" + tpg.Message.TranslateErrorX() + ")", "Error");
                return;
            }

            // Reader configuration must succeed as well, or the read is abandoned before any
            // server update.
            var ih = await _readerService.TPN_Configuration(_clientVar.ReaderType.ToInt(), 0);
            if (ih.Status == 0)
            {
                await View.ShowError((string)L.Text["读取授权卡失败"] + "(" + ih.Message.TranslateErrorX() + ")", "Error");
                return;
            }

            sn = tpg.Data.Value.CardNo;

            #endregion

        }
        else
        {
            // Older readers return a pair: Item1 is the author key and Item2 is the serial.
            var tph = await _readerService.LS_ReadSystemPas(TempLockCode);

            if (tph.Status == 0)
            {
                await View.ShowError((string)L.Text["读取授权卡失败"] + "(" + tph.Message.TranslateErrorX() + ")", "Error");
                return;
            }

            authorKey = tph.Data.Item1;
            if (string.IsNullOrEmpty(authorKey))
            {
                await View.ShowError((string)L.Text["无效的授权码"], "Error");
                return;
            }

            if (_clientVar.AuthorKey.IsNotNullOrEmpty() && _clientVar.AuthorKey != authorKey)
            {
                if (await View.ShowConfirm((string)L.Text["请注意,授权卡已发生变化,是否继续?"], "Question") !=
                    System.Windows.Forms.DialogResult.Yes)
                    return;
            }

            #region 读授权卡中的锁初始化序列号

            // 先尝试临时锁号
            var rs = await _readerService.LS_SystemInitialization(authorKey, TempLockCode);
            if (rs.Status == 0)
            {
                await View.ShowError((string)L.Text["无效的授权码"] + "(" + rs.Message.TranslateErrorX() + ")", "Error");
                return;
            }

            // The serial comes from the first read, before tpg is reassigned below.
            sn = tph.Data.Item2;

            // 恢复锁信号(恢复原状并且读锁序列号)
            tpg = await _readerService.LSN_ReadSystemPasEx(1, TempLockCode);

            #endregion
        }

        // Flags come from the last tpg read and fall back to "0" when it has no data.
        await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", new SysVarDefine
        {
            GroupID = "System",
            VarName = "AuthCardFlags",
            VarValue = tpg?.Data?.flag.ToString() ?? "0",
        });

        await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", new SysVarDefine
        {
            GroupID = "System",
            VarName = "ReaderType",
            VarValue = _clientVar.ReaderType.ToInt().ToString()
        });

        // ClientVar is updated before the key is posted, so later comparisons in this session use
        // the new key.
        _clientVar.AuthorKey = authorKey;
        await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", new SysVarDefine
        {
            GroupID = "System",
            VarName = "AuthorKey",
            VarValue = authorKey,
            Remark = sn
        });

        // The success hint is modal; the caller check runs only after it closes.
        Ioc.Default.GetRequiredService<ReadAuthCardOKHintView>().ShowDialog(this.View.ParentView);
        if (_caller == "CheckAuthorKey")
        {
            this.View.DialogResult = true;
        }
    }

    [RelayCommand]
    public void EnableMakeNewAuthCard()
    {
        // Once enabled, further clicks do nothing.
        if (MakeNewAuthCardIsEnabled)
            return;

        DateTime currentTime = DateTime.Now;
        _clickTimes.RemoveAll(t => (currentTime - t).TotalMilliseconds > 3000);
        _clickTimes.Add(currentTime);

        // Two clicks within 3 s enable it; for example, clicks at 0 ms and 2500 ms give a span of
        // 2500, so it is enabled. A click at 3500 ms after one at 0 ms prunes the first, leaving a
        // count of 1.
        if (_clickTimes.Count >= 2 && (_clickTimes[^1] - _clickTimes[0]).TotalMilliseconds <= 3000)
        {
            _clickTimes.Clear();
            MakeNewAuthCardIsEnabled = true;
        }
    }

    [RelayCommand]
    public async Task MakeNewAuthCard()
    {
        //新读卡器
        if(!_clientVar.ReaderConnected.GetValueOrDefault() || _clientVar.ReaderInfo is not { } readerInfo)
        {
            await View.ShowError((string)L.Text["发卡机未连接"], "Error");
            return;
        }

        // Only a user id equal to "Admin", ignoring case, may proceed; a null id is refused.
        if (_clientVar.UserId?.Equals("Admin", StringComparison.OrdinalIgnoreCase) != true)
        {
            await View.ShowError((string)L.Text["只有管理员才有权限"], "Error");
            return;
        }

        if (_clientVar.AuthorKey.IsNotNullOrEmpty())
        {
            //有授权信息
            if (await View.ShowConfirm((string)L.Text["当前系统已有授权信息，一般情况下无需再制作新的授权卡，如果授权卡丢失，请补发授权卡即可。如果软件的授权信息与门锁的授权信息不一致，软件发出的卡将无效。真的要继续吗？"], "Question") != System.Windows.Forms.DialogResult.Yes)
                return;
        }

        if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
        {
            //新读卡器
            MakeAuthCardNewView makeAuthCard = Ioc.Default.GetRequiredService<MakeAuthCardNewView>();
            // MakeType 1 tells the dialog to make a new card; ReIssueAuthCard uses 2.
            makeAuthCard.ViewModel.AS<MakeAuthCardNewViewModel>().MakeType = 1;
            makeAuthCard.ShowDialog(this.View.ParentView);
        }
        else
        {
            MakeAuthCardOldView makeAuthCard = Ioc.Default.GetRequiredService<MakeAuthCardOldView>();
            makeAuthCard.ViewModel.AS<MakeAuthCardOldViewModel>().MakeType = 1;
            makeAuthCard.ShowDialog(this.View.ParentView);
        }
    }


    [RelayCommand]
    public async Task ReIssueAuthCard()
    {
        // The != true test treats a null connection state as disconnected, the same as
        // GetValueOrDefault elsewhere.
        if (_clientVar.ReaderConnected != true || _clientVar.ReaderInfo is not { } readerInfo)
        {
            await View.ShowError((string)L.Text["发卡机未连接"], "Error");
            return;
        }

        if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
        {
            //新读卡器
            MakeAuthCardNewView makeAuthCard = Ioc.Default.GetRequiredService<MakeAuthCardNewView>();
            makeAuthCard.ViewModel.AS<MakeAuthCardNewViewModel>().MakeType = 2;
            makeAuthCard.ShowDialog(this.View.ParentView);
        }
        else
        {
            InputCheckCodeView inputCheckCodeView = Ioc.Default.GetRequiredService<InputCheckCodeView>();
            // On older readers a check code must be entered successfully before the reissue dialog
            // opens.
            if (inputCheckCodeView.ShowDialog(this.View.ParentView) != true) 
                return;

            MakeAuthCardOldView makeAuthCard = Ioc.Default.GetRequiredService<MakeAuthCardOldView>();
            makeAuthCard.ViewModel.AS<MakeAuthCardOldViewModel>().MakeType = 2;
            makeAuthCard.ShowDialog(this.View.ParentView);
        }
    }


    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
