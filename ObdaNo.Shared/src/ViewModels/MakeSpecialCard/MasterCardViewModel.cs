/*
 * Lets an operator write a master card and record it on the server. Loaded checks module
 * permission, caches the system config, fills the employee list from the API and fetches a replace
 * number. MakeCard validates the input, asks for confirmation, prepares the writer and refreshes
 * the replace number. It then writes the card in a retry loop, reads the card back for its real
 * expiry and posts a make-card record. MakeCard dereferences the config that Loaded caches, so
 * Loaded must have run first.
 */
#nullable enable
using Furion.Localization;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class MasterCardViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    SystemConfigService systemConfigService,
    ReaderService readerService,
    CheckRewriterService checkRewriterService,
    ClientVar clientVar
) : UserControlViewModelBase
{
    #region 由依赖注入的字段和属性

    private readonly HttpClient _httpClient = httpClient;

    private readonly SysPowerServices _sysPowerServices = sysPowerServices;

    private readonly SystemConfigService _systemConfigService = systemConfigService;

    private readonly ReaderService _readerService = readerService;

    private readonly CheckRewriterService _checkRewriterService = checkRewriterService;

    private readonly ClientVar _clientVar = clientVar;

    #endregion

    [ObservableProperty]
    private DateTime expirationDate = DateTime.Now.AddDays(2);

    [ObservableProperty]
    private ObservableCollection<Employees> employees = [];

    [ObservableProperty]
    private bool chanelMode;

    [ObservableProperty]
    private bool chanelModeIsEnabled;

    /// <summary>
    /// Combined with ChanelMode into the flags value written to the card, and saved in the record
    /// as CanOpenDBLock.
    /// </summary>
    [ObservableProperty]
    private bool openDbLock = true;

    /// <summary>
    /// Sent to the replace-number API as the replace-old flag; ReplaceLast may uncheck it after a
    /// confirmation, and MakeCard clears it after a record is saved.
    /// </summary>
    [ObservableProperty]
    private bool replaceLastOne;

    [ObservableProperty]
    private bool replaceLastOneIsEnabled;

    /// <summary>
    /// Fetched only when still null, so later loads reuse it; MakeCard reads its CheckDateValid and
    /// CheckSpecialCardUser switches.
    /// </summary>
    private SystemConfig? _systemConfig;

    [ObservableProperty]
    private Employees? selectedEmployees;

    [ObservableProperty]
    private string? remark;

    /// <summary>
    /// Byte from the replace-number API, passed to the card write and stored in the record.
    /// </summary>
    [ObservableProperty]
    private int replaceNo;

    /// <summary>
    /// 用户控件载入事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission only the no-access page is shown and nothing else is loaded.
        if (await HasPower() == false)
        {
            View.ShowNoAccessPage();
            return;
        }

        if (_systemConfig.IsNull())
            _systemConfig = await _systemConfigService.GetConfigAsync();

        // 获取持卡人
        var emps = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (emps.Succeeded == false)
        {
            _ = await View.ShowError(emps.Errors!, "Error");
            return;
        }

        // Clears before adding, so repeated loads do not duplicate employees.
        Employees.ClearAll().AddRange(emps.Data!.ToArray());
        _ = await GetReplaceNo(ReplaceLastOne);
    }

    #region 函数

    /// <summary>
    /// 是否具有权限
    /// </summary>
    /// <returns></returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Any unsuccessful result counts as no permission; showError lets a caller suppress the
        // message, but both callers here keep the default.
        var power = await _sysPowerServices.GetPower((int)ModuleKey.MasterCard);
        if (power.Succeeded)
            return true;
        if (showError)
            await View.ShowError(power.Errors!, "Error");
        return false;
    }

    [RelayCommand]
    public async Task ReplaceLast()
    {
        // The confirmation appears only when the box is checked, and any answer other than Yes
        // unchecks it; the number is then re-requested to match the final box state.
        if (ReplaceLastOne && await View.ShowConfirm((string)L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"], "Question") != DialogResult.Yes)
            ReplaceLastOne = false;
        _ = await GetReplaceNo(ReplaceLastOne);
    }

    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        // On failure ReplaceNo keeps its previous value and the caller sees false.
        var re = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto(5, isReplaceOld));
        if (re.Succeeded == false)
        {
            _ = await View.ShowError(re.Errors, "Error");
            return false;
        }

        ReplaceNo = re.Data;
        return true;
    }

    /// <summary>
    /// 制卡
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task MakeCard()
    {
        // Permission is checked again on every make, not only at load.
        if (await HasPower() == false)
            return;

        // Each check runs only when its config switch is on.
        if (_systemConfig!.CheckDateValid == true && !_readerService.CheckValidDateTime(ExpirationDate))
        {
            _ = await View.ShowError((string)L.Text["无效的有效期"], "Error");
            return;
        }

        if (_systemConfig!.CheckSpecialCardUser == true && SelectedEmployees is null)
        {
            _ = await View.ShowError((string)L.Text["持卡人不能为空"], "Error");
            return;
        }

        if (await View.ShowConfirm((string)L.Text["是否确定要制作总卡?"], "Question") != DialogResult.Yes)
            return;

        // The replace number is fetched again right before writing, so the card gets the server's
        // current value.
        if (await _checkRewriterService.PreparedIssue(View) == false)
            return;

        if (await GetReplaceNo(ReplaceLastOne) == false)
            return;

        try
        {
            // The finally block resets this flag on every exit below, including early returns and
            // exceptions.
            _clientVar.IsMakingCard = true;

            var value = _readerService.GetMakeCardFlagsValue(OpenDbLock, ChanelMode, false, false, true);
            // Captured once, so every retry and the saved record use the same check-in time.
            var checkInTime = DateTime.Now;

            string? cardCode;
            while (true)
            {
                var sdkResult = await _readerService.LS_MakeChiefCard(checkInTime, ExpirationDate, value, ReplaceNo);
                // Status 0 means the write failed; Yes reruns it with the same inputs, while any
                // other answer leaves without saving a record.
                if (sdkResult.Status == 0)
                {
                    if (await View.ShowConfirm(WinWpf.Shared.Extensions.LanguageHelperExtension.TranslateErrorX(sdkResult.Message!), (string)L.Text["制卡失败,是否重试?"]) == DialogResult.Yes)
                        continue;
                    return;
                }

                //制卡成功后，需要再次读卡获得卡面上的信息
                cardCode = sdkResult.Data!;
                // The card is read back after writing; this read has no retry and a failure
                // returns without a record.
                var sdkResult1 = await _readerService.LS_GetCardInformation(0x668855AA);
                if (sdkResult1.Status == 0)
                {
                    _ = await View.ShowError(WinWpf.Shared.Extensions.LanguageHelperExtension.TranslateErrorX(sdkResult1.Message!), "Error");
                    return;
                }

                // Overwrites the on-screen expiry so the record's CheckOutDate matches what the
                // card holds.
                ExpirationDate = sdkResult1.Data!.EDateTime.ToDateTime();
                break;
            }

            // When no employee is selected, the user fields are null, which passes validation when
            // CheckSpecialCardUser is off; IDCode reuses EmpID.
            var rcd = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = (byte?)CardTypeCode.CHIEF_CARD,
                CardType = CardTypeCode.CHIEF_CARD.ToString(),
                UserID = SelectedEmployees?.EmpID,
                UserName = SelectedEmployees?.EmpName,
                IDCode = SelectedEmployees?.EmpID,
                IDType = "Others",
                Operator = _clientVar.UserId,
                ChanelMode = ChanelMode,
                CanOpenDBLock = OpenDbLock,
                ReplaceNo = (byte?)this.ReplaceNo,
                CheckInDate = checkInTime,
                CheckOutDate = ExpirationDate,
                Remark = Remark,
            };
            var re = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeMasterCardRecord", rcd);
            if (re.Succeeded == false)
            {
                _ = await View.ShowError(re.Errors, "Error");
                return;
            }

            // Cleared so the next card does not replace earlier ones unless the box is checked and
            // confirmed again.
            ReplaceLastOne = false;
            _ = await View.ShowInfo((string)L.Text["制卡成功"], "Information");
        }
        finally
        {
            _clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// 改变选项
    /// </summary>
    [RelayCommand]
    public void Toggle()
    {
        // Each flag is inverted on its own; both start false, so they switch together.
        ChanelModeIsEnabled = !ChanelModeIsEnabled;
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }

    #endregion
}
