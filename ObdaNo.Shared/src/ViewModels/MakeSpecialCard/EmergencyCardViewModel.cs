/*
 * Runs the emergency-card issuing screen. On load it checks the user's permission, caches the
 * system config, fills the employee list and fetches a replacement number from the server.
 * MakeCard checks the permission and the replacement number again, checks the holder and the card
 * writer, asks for confirmation, writes the card through the reader service with a retry prompt
 * and reads back its end date. It then posts a card record to the server. The config is
 * dereferenced in MakeCard, so Loaded must have fetched it first.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class EmergencyCardViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    private readonly SystemConfigService _systemConfigService;
    private readonly ReaderService _readerService;
    private readonly CheckRewriterService _checkRewriterService;
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar;

    /// <summary>
    /// Bound employee list; Loaded refills this same instance instead of assigning a new
    /// collection.
    /// </summary>
    [ObservableProperty] private ObservableCollection<Employees> _employees;

    [ObservableProperty] private Employees? _selectedEmployees = null;

    [ObservableProperty] private string? _remark = null;

    [ObservableProperty] private bool _chanelMode = true;

    [ObservableProperty] private bool _openDBLock = true;

    /// <summary>
    /// When true, the server is asked for a replacement number that invalidates earlier cards of
    /// this type; ReplaceLast confirms it and a successful MakeCard clears it.
    /// </summary>
    [ObservableProperty] private bool _replaceLastOne = false;
    /// <summary>
    /// Changed only by Toggle.
    /// </summary>
    [ObservableProperty] private bool _replaceLastOneIsEnabled = false;
    /// <summary>
    /// Last number returned by GetReplaceNo; it is passed to the card writer and stored in the
    /// record cast to byte?.
    /// </summary>
    [ObservableProperty] private int _replaceNo = 0;

    /// <summary>
    /// Fetched once and kept for the view model's lifetime; MakeCard relies on it being non-null.
    /// </summary>
    private ObdaNo.Domain.Shared.SystemConfig? _systemConfig;

    public EmergencyCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices,
        SystemConfigService systemConfigService, ReaderService readerService,
        CheckRewriterService checkRewriterService, ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _systemConfigService = systemConfigService;
        _readerService = readerService;
        _checkRewriterService = checkRewriterService;
        _clientVar = clientVar;
        Employees = [];
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // HasPower has already shown the error dialog before the no-access page replaces the view.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        //获取系统配置
        if (_systemConfig.IsNull()) _systemConfig = await _systemConfigService.GetConfigAsync();

        //获取员工列表
        var empList = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!empList.Succeeded)
        {
            await View.ShowError(empList.Errors!, "Error");
            return;
        }

        // Data is dereferenced only after Succeeded was checked above.
        Employees.ClearAll().AddRange(empList.Data!.ToArray());

        //获取替换卡号
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// Permission code 21 is checked on every load and before every card; showError lets a caller
    /// stay silent on failure.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var result = await _sysPowerServices.GetPower(21);
        if (result.Succeeded) return true;
        if (showError) await View.ShowError(result.Errors!, "Error");
        return false;
    }

    [RelayCommand]
    public async Task ReplaceLast()
    {
        if (ReplaceLastOne)
        {
            if (await View.ShowConfirm(
                    L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"],
                    "Question") != DialogResult.Yes)
                ReplaceLastOne = false;
        }

        await GetReplaceNo(ReplaceLastOne);
    }

    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        // The type code 4 sent here is the same CardTypeCode written into the record below.
        var result =
            await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo",
                new GetReplaceNoDto(4, isReplaceOld));

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors!, "Error");
            return false;
        }

        // ReplaceNo is left unchanged on failure, and false tells MakeCard to stop.
        ReplaceNo = result.Data;
        return true;
    }

    [RelayCommand]
    public async Task MakeCard()
    {
        try
        {
            // This runs before the flag is raised, but the finally block still resets IsMakingCard
            // to false on this early return.
            if (!await HasPower(true)) return;

            //替换卡需要重新读取替换卡号
            if (!await GetReplaceNo(ReplaceLastOne)) return;

            //检查是否需要登记持卡人
            if (_systemConfig!.CheckSpecialCardUser == true && SelectedEmployees == null)
            {
                await View.ShowError(L.Text["持卡人不能为空"], "Error");
                return;
            }

            //校验制卡流程（是否成功接入写卡器、需要登记的登记、检查提醒）
            if (!await _checkRewriterService.PreparedIssue(View)) return;

            if (await View.ShowConfirm(L.Text["是否确定要制作应急卡?"], "Question") != DialogResult.Yes) return;

            // Raised only for the writing phase; the finally block clears it on every exit path,
            // including exceptions.
            _clientVar.IsMakingCard = true;

            var flag = _readerService.GetMakeCardFlagsValue(openDbLock: OpenDBLock, channelMode: ChanelMode);
            var sdate = "2000-01-01";
            var edate = "2080-01-01";
            Result<string> rs;
            // In this result Status 0 means failure. A non-zero status leaves the loop with the
            // card code, and declining the retry aborts the method.
            while (true)
            {
                rs = await _readerService.LS_MakeEmergentCard(sdate, edate, (int)flag, ReplaceNo);

                if (rs.Status != 0) break;

                //制卡失败
                if (await View.ShowConfirm(rs.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) !=
                    DialogResult.Yes)
                    return;
            }

            var cardCode = rs.Data;

            //设置卡号有效日期
            var rs1 = await _readerService.LS_GetCardInformation();
            // The same convention applies here: Status 0 is an error, so no record is posted for a
            // card that was already written.
            if (rs1.Status == 0)
            {
                await View.ShowError(rs1.Message.TranslateErrorX(), "Error");
                return;
            }

            // The fixed end date sent to the writer is replaced by the date read back from the
            // card; the start date stays at the fixed value.
            edate = rs1.Data.EDateTime;

            // The holder fields are null when no employee is selected, which is allowed only if
            // CheckSpecialCardUser is not true.
            var addMakeCardRecordDto = new MakeCardRecord()
            {
                CardCode = cardCode,
                CardTypeCode = 4,
                CardType = "EMERGENT_CARD",
                UserID = SelectedEmployees?.EmpID,
                UserName = SelectedEmployees?.EmpName,
                IDCode = SelectedEmployees?.EmpID,
                IDType = "Others",
                Operator = _clientVar.UserId,
                ChanelMode = ChanelMode,
                CanOpenDBLock = OpenDBLock,
                ReplaceNo = (byte?)ReplaceNo,
                CheckInDate = sdate.ToDateTime(),
                CheckOutDate = edate.ToDateTime(),
                Remark = Remark,
            };

            var result =
                await _httpClient.PostJsonAsync<MakeCardRecord, int>(
                    "/Api/MakeCardRecord/AddMakeEmergencyCardRecord",
                    addMakeCardRecordDto);
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors!, "Error");
                return;
            }

            // Resets the option so the next card does not invalidate earlier ones without a new
            // confirmation.
            ReplaceLastOne = false;
            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            _clientVar.IsMakingCard = false;
        }
    }

    [RelayCommand]
    public void Toggle()
    {
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
