/*
 * View model for a card-making view. Loaded checks two permissions, caches the system config and
 * fills Employees from an HTTP endpoint. MakeCard checks the permissions again, requires a
 * selected employee when the config demands one, then runs one of two near-identical routines
 * depending on InNetwork. Each routine asks for confirmation, shows a loading indicator, prepares
 * the writer, and sets a shared making-card flag. It then retries the reader call until it
 * succeeds or the user declines, posts a record of the card, and always clears the flag. Loaded
 * must run before MakeCard, because MakeCard reads _systemConfig.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using Domain.Model.Entities;
using Domain.Shared.Enums;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using LockSDK.Service;
using WinWpf.Shared.Controls;
using System.Net.Http;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;


public partial class NetworkViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    #region 变量
    /// <summary>
    /// Used both for the employee list in Loaded and for posting a record after each card is
    /// written.
    /// </summary>
    private readonly HttpClient _http;
    private readonly SystemConfigService _systemConfigService;
    private readonly SysPowerServices _sysPowerServices;
    private readonly ReaderService _readerService;
    private readonly CheckRewriterService _checkRewriterService;
    /// <summary>
    /// Shared client state: IsMakingCard is raised while a card is written, and UserId is stored as
    /// the record's Operator.
    /// </summary>
    private readonly ClientVar _clientVar;



    /// <summary>
    /// MakeCard reads only this flag to choose between the join and exit routines.
    /// </summary>
    [ObservableProperty]
    private bool inNetwork = true;
    [ObservableProperty]
    private bool outNetwork = false;
    [ObservableProperty]
    private ObservableCollection<Employees> employees = new ObservableCollection<Employees>();
    /// <summary>
    /// Its EmpID fills both UserID and IDCode of the record. When no employee is selected, all
    /// three holder fields are null.
    /// </summary>
    [ObservableProperty]
    private Employees selectedEmployees;
    [ObservableProperty]
    private string remark;
    /// <summary>
    /// Null until the first Loaded call, which fetches and caches it.
    /// </summary>
    private SystemConfig _systemConfig;
    #endregion  

    #region 构造函数
    public NetworkViewModel(
        HttpClient httpClient,
        SystemConfigService systemConfigService,
        SysPowerServices sysPowerServices,
        ReaderService readerService,
        CheckRewriterService checkRewriterService,
        ClientVar clientVar)
    {
        _http = httpClient;
        _systemConfigService = systemConfigService;
        _sysPowerServices = sysPowerServices;
        _readerService = readerService;
        _checkRewriterService = checkRewriterService;
        _clientVar = clientVar;
    }
    #endregion 

    #region 私有方法
    /// <summary>
    /// Both permission checks must succeed. The second is skipped once the first fails, so only the
    /// first failure's errors are shown, and only when showError is true.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var res = await _sysPowerServices.GetPower((int)UserPower.制批请入网卡);
        if (!res.Succeeded)
        {
            if (showError) await View.ShowError(res.Errors, "Error");
            return false;
        }
        res = await _sysPowerServices.GetPower((int)UserPower.制批请出网卡);
        if (!res.Succeeded)
        {
            if (showError) await View.ShowError(res.Errors, "Error");
            return false;
        }

        return true;
    }
    #endregion

    #region 页面方法
    public override async Task Loaded(object sender, EventArgs e)
    {
        // 权限判断
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        };

        // Fetched only once per instance. Later loads reuse the cached value.
        if (_systemConfig.IsNull())
        {
            _systemConfig = await _systemConfigService.GetConfigAsync();
        }

        // On failure, Employees keeps whatever it held before.
        var list = await _http.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1", null);
        if (!list.Succeeded)
        {
            await View.ShowError(list.Errors, "Error");
            return;
        }

        // Clears and refills the existing collection instead of replacing it.
        Employees.ClearAll().AddRange(list.Data.ToArray());
    }

    #endregion 

    #region 命令

    /// <summary>
    /// 制卡
    /// </summary>
    [RelayCommand]
    public async Task MakeCard()
    {

        // 权限判断
        if (!await HasPower())
            return;

        // When this setting is not true, a card can be made without a holder.
        if (_systemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
        {
            await View.ShowError(L.Text["持卡人不能为空"], "Error");
            return;
        }

        if (InNetwork)
            await MakeInNetCard();
        else
        {
            await MakeExitNetCard();
        }
    }

    /// <summary>
    /// 制请入网卡
    /// </summary>
    public async Task MakeInNetCard()
    {
        // Null until ShowLoading runs, so the null-conditional dispose in finally also covers the
        // early returns above it.
        Loading loading = null;

        try
        {
            var result = await View.ShowConfirm(L.Text["是否确定要制作遥控配对卡?"], "Question");
            if (result != DialogResult.Yes)
                return;

            loading = View.ShowLoading("Loading");

            // On this early return the flag is not yet raised. The finally block still sets it to
            // false.
            if (!await _checkRewriterService.PreparedIssue(View))
            {
                return;
            }

            // Raised only after the writer is prepared. The finally block resets it on every exit
            // path, including exceptions.
            _clientVar.IsMakingCard = true;
            while (true)
            {
                // Status 0 means failure. Any other status is treated as success, with Data
                // holding the card code.
                var cardResult = await _readerService.LS_MakeJoinNetCard("", "", 0, 0);
                if (cardResult.Status == 0)
                {
                    // Yes repeats the reader call. Any other answer ends the routine. There is no
                    // limit on attempts.
                    result = await View.ShowConfirm($"{cardResult.Message.TranslateErrorX()}", L.Text["制卡失败,是否重试?"]);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    string csn = cardResult.Data;

                    var model = new MakeCardRecord
                    {
                        CardCode = csn,
                        CardTypeCode = (byte)CardTypeCode.JOIN_NET_CARD,
                        CardType = "JOIN_NET_CARD",
                        UserID = SelectedEmployees?.EmpID,
                        UserName = SelectedEmployees?.EmpName,
                        IDCode = SelectedEmployees?.EmpID,
                        IDType = "Others",
                        Operator = _clientVar.UserId,
                        Remark = Remark
                    };

                    // By this point the card is already written, so a failed post only shows the
                    // errors and is not retried.
                    var res = await _http.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeInNetCardRecord", model);
                    if (!res.Succeeded)
                    {
                        await View.ShowError(res.Errors, "Error");
                    }
                    else
                    {
                        await View.ShowInfo(L.Text["制卡成功"], "Information");
                    }
                    // Leaves the loop after a single posting attempt, whether it succeeded or not.
                    break;
                }
            }


        }
        finally
        {
            loading?.Dispose();
            _clientVar.IsMakingCard = false;
        }
    } 

    /// <summary>
    /// Same flow as MakeInNetCard, but with the exit reader call, the EXIT_NET_CARD type codes and
    /// a separate record endpoint.
    /// </summary>
    public async Task MakeExitNetCard()
    {
        Loading loading = null;

        try
        {
            var result = await View.ShowConfirm(L.Text["是否确定要制作遥控清除卡?"], "Question");
            if (result != DialogResult.Yes)
                return;

            loading = View.ShowLoading("Loading");

            if (!await _checkRewriterService.PreparedIssue(View))
            {
                return;
            }

            _clientVar.IsMakingCard = true;
            while (true)
            {
                // The same Status 0 failure rule and the same unlimited retry prompt apply here.
                var cardResult = await _readerService.LS_MakeExitNetCard("", "", 0, 0);
                if (cardResult.Status == 0)
                {
                    result = await View.ShowConfirm($"{cardResult.Message.TranslateErrorX()}", L.Text["制卡失败,是否重试?"]);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    string csn = cardResult.Data;

                    var model = new MakeCardRecord
                    {
                        CardCode = csn,
                        CardTypeCode = (byte)CardTypeCode.EXIT_NET_CARD,
                        CardType = "EXIT_NET_CARD",
                        UserID = SelectedEmployees?.EmpID,
                        UserName = SelectedEmployees?.EmpName,
                        IDCode = SelectedEmployees?.EmpID,
                        IDType = "Others",
                        Operator = _clientVar.UserId,
                        Remark = Remark
                    };

                    // As in the join routine, a failed post after a written card is reported but
                    // not retried.
                    var res = await _http.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeExitNetCardRecord", model);
                    if (!res.Succeeded)
                    {
                        await View.ShowError(res.Errors, "Error");
                    }
                    else
                    {
                        await View.ShowInfo(L.Text["制卡成功"], "Information");
                    }
                    break;
                }
            }


        }
        finally
        {
            loading?.Dispose();
            _clientVar.IsMakingCard = false;
        }
    } 

    [RelayCommand]
    public void Close()
    {
        // Closes the view directly, with no check of IsMakingCard.
        View.Close();
    }
    #endregion
}
