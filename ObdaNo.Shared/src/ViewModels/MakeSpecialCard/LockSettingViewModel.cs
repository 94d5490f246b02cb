/*
 * Drives a WPF screen that writes one of two special cards through the reader SDK and then records
 * the card on the server. Loaded first checks a permission and shows a no-access page if it fails;
 * otherwise it caches the system config, loads employees, fetches a replacement number, fills the
 * card-type lists and runs CheckParaSettingCardIsEnabled. MakeCard checks the permission again,
 * validates the expiry date and the holder, asks for confirmation and then dispatches on
 * SelectedIndex to MakeLockSettingCard or MakeParaSettingCard. Both of those refresh ReplaceNo
 * just before writing, hold the shared IsMakingCard flag while they work, let the user retry a
 * failed write and post a MakeCardRecord afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Services;
using ObdaNo.Domain.Shared;
using Furion.Localization;
using LockSDK.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

/// <summary>
/// 制作锁体设置卡与制作参数设置卡视图模型
/// </summary>
public partial class LockSettingViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    /// <summary>
    /// Used for every server call on this screen: the employee list, the replacement number and the
    /// card record posts.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    private readonly SystemConfigService _systemConfigService;
    private readonly ReaderService _readerService;
    private readonly CheckRewriterService _readerCheckService;
    private readonly ForbidCardTypes _forbidCardTypesService;
    /// <summary>
    /// Shared client state read and written here: ReaderInfo for the firmware check, UserId for the
    /// record's Operator, and IsMakingCard, which is held true while a card is being written.
    /// </summary>
    private readonly ClientVar _forbidClientVar;
    /// <summary>
    /// Fetched once in Loaded through ??= and reused afterwards. While it is still null, the
    /// null-conditional checks in MakeCard skip both optional validations.
    /// </summary>
    private SystemConfig? _systemConfig;

    /// <summary>
    /// 当前选中的卡片类型索引(0=锁体设置卡,1=参数设置卡)
    /// </summary>
    [ObservableProperty] private int _selectedIndex;

    /// <summary>
    /// 参数设置卡功能是否可用(固件版本满足要求)
    /// </summary>
    [ObservableProperty] private bool _paraSettingCardIsEnabled;

    /// <summary>
    /// 声光通道注册模式
    /// </summary>
    [ObservableProperty] private bool _chanelMode;

    /// <summary>
    /// 取消声光提示
    /// </summary>
    [ObservableProperty] private bool _cancelSoundHint;

    /// <summary>
    /// 取消声光提示控件是否可用
    /// </summary>
    [ObservableProperty] private bool _cancelSoundHintIsEnabled = true;

    /// <summary>
    /// 关闭语音提示
    /// </summary>
    [ObservableProperty] private bool _disableWarning;

    /// <summary>
    /// 开门后立即落锁
    /// </summary>
    [ObservableProperty] private bool _lockAtOnceAfterOpened;

    /// <summary>
    /// 开门后立即落锁控件是否可用
    /// </summary>
    [ObservableProperty] private bool _lockAtOnceAfterOpenedIsEnabled = true;

    /// <summary>
    /// 不判读锁状态
    /// </summary>
    [ObservableProperty] private bool _noDbLock;

    /// <summary>
    /// 二次验证声光提示
    /// </summary>
    [ObservableProperty] private bool _doubleLockHint;

    /// <summary>
    /// 禁用钥匙卡控制锁体
    /// </summary>
    [NotifyPropertyChangedFor(nameof(UnblockingDateIsEnabled))]
    [ObservableProperty] private bool _disableKeyCard;

    /// <summary>
    /// 禁止开锁的卡类型列表
    /// </summary>
    [ObservableProperty] private ObservableCollection<global::Domain.Shared.SysType> _forbidCardTypes = [];

    /// <summary>
    /// 当前选中的禁止开锁卡类型
    /// </summary>
    [ObservableProperty] private global::Domain.Shared.SysType? _selectedForbidCardType;

    /// <summary>
    /// 禁用锁体开启功能
    /// </summary>
    [NotifyPropertyChangedFor(nameof(UnblockingDateIsEnabled))]
    [ObservableProperty] private bool _disableLock;

    /// <summary>
    /// 允许开锁的卡类型列表
    /// </summary>
    [ObservableProperty] private ObservableCollection<global::Domain.Shared.SysType> _allowCardTypes = [];

    /// <summary>
    /// 当前选中的允许开锁卡类型
    /// </summary>
    [ObservableProperty] private global::Domain.Shared.SysType? _selectedAllowCardType;

    /// <summary>
    /// 激活日期
    /// </summary>
    [ObservableProperty] private DateTime _unblockingDate = DateTime.Now.AddDays(2);

    /// <summary>
    /// 激活日期控件是否可用
    /// </summary>
    public bool UnblockingDateIsEnabled => DisableKeyCard || DisableLock;

    /// <summary>
    /// 设置通道开放或关闭时段
    /// </summary>
    [ObservableProperty] private bool _setChanelTimePeriod;

    /// <summary>
    /// A null backing field means "not set". The getters below then return a default instead of
    /// null, so callers always see a value.
    /// </summary>
    private TimeOnly? _sTime1;
    private TimeOnly? _eTime1;
    private TimeOnly? _sTime2;
    private TimeOnly? _eTime2;
    private TimeOnly? _sTime3;
    private TimeOnly? _eTime3;

    /// <summary>
    /// 时段1开始时间
    /// </summary>
    public TimeOnly? STime1 { get => _sTime1 ?? TimeOnly.MinValue; set => SetProperty(ref _sTime1, value); }

    /// <summary>
    /// 时段1结束时间
    /// </summary>
    public TimeOnly? ETime1 { get => _eTime1 ?? TimeOnly.MinValue.AddMinutes(1439); set => SetProperty(ref _eTime1, value); }

    /// <summary>
    /// 时段2开始时间
    /// </summary>
    public TimeOnly? STime2 { get => _sTime2 ?? TimeOnly.MinValue; set => SetProperty(ref _sTime2, value); }

    /// <summary>
    /// 时段2结束时间
    /// </summary>
    public TimeOnly? ETime2 { get => _eTime2 ?? TimeOnly.MinValue; set => SetProperty(ref _eTime2, value); }

    /// <summary>
    /// 时段3开始时间
    /// </summary>
    public TimeOnly? STime3 { get => _sTime3 ?? TimeOnly.MinValue; set => SetProperty(ref _sTime3, value); }

    /// <summary>
    /// 时段3结束时间
    /// </summary>
    public TimeOnly? ETime3 { get => _eTime3 ?? TimeOnly.MinValue; set => SetProperty(ref _eTime3, value); }
    #region 参数设置卡选项

    /// <summary>
    /// 状态栏提示字符串在当前通道时启用
    /// </summary>
    [ObservableProperty] private bool _byte1Bit2;

    /// <summary>
    /// 当前通道状态栏提示字符串值为空
    /// </summary>
    [ObservableProperty] private bool _byte1Bit2Val0 = true;

    /// <summary>
    /// 当前通道状态栏提示字符串值非空
    /// </summary>
    [ObservableProperty] private bool _byte1Bit2Val1;

    /// <summary>
    /// 退卡标志,退卡时锁体提示内容
    /// </summary>
    [ObservableProperty] private bool _byte1Bit3;

    /// <summary>
    /// 当前通道退卡无提示内容
    /// </summary>
    [ObservableProperty] private bool _byte1Bit3Val0 = true;

    /// <summary>
    /// 当前通道退卡有提示内容
    /// </summary>
    [ObservableProperty] private bool _byte1Bit3Val1;

    /// <summary>
    /// 1记录撤防事件
    /// </summary>
    [ObservableProperty] private bool _byte1Bit4;

    /// <summary>
    /// 当前通道撤防不记录
    /// </summary>
    [ObservableProperty] private bool _byte1Bit4Val0 = true;

    /// <summary>
    /// 当前通道撤防记录
    /// </summary>
    [ObservableProperty] private bool _byte1Bit4Val1;

    /// <summary>
    /// 显示确认界面
    /// </summary>
    [ObservableProperty] private bool _byte1Bit7;

    /// <summary>
    /// 当前通道不显示确认界面
    /// </summary>
    [ObservableProperty] private bool _byte1Bit7Val0 = true;

    /// <summary>
    /// 当前通道显示确认界面
    /// </summary>
    [ObservableProperty] private bool _byte1Bit7Val1;

    /// <summary>
    /// 超过单通道有效次数停止开锁
    /// </summary>
    [ObservableProperty] private bool _byte2Bit5;

    /// <summary>
    /// 当前通道超过单一通道有效次数后退卡
    /// </summary>
    [ObservableProperty] private bool _byte2Bit5Val0 = true;

    /// <summary>
    /// 当前通道超过单一通道有效次数后记录
    /// </summary>
    [ObservableProperty] private bool _byte2Bit5Val1;

    /// <summary>
    /// 声光提示之后锁体自动落锁
    /// </summary>
    [ObservableProperty] private bool _byte2Bit6;

    /// <summary>
    /// 当前通道开锁后锁体状态持续保持直到开锁事件上报
    /// </summary>
    [ObservableProperty] private bool _byte2Bit6Val0 = true;

    /// <summary>
    /// 当前通道开锁结束后落锁
    /// </summary>
    [ObservableProperty] private bool _byte2Bit6Val1;

    /// <summary>
    /// 按照离线记录上传模式
    /// </summary>
    [ObservableProperty] private bool _byte3Bit1;

    /// <summary>
    /// 当前通道开锁时无声光提示
    /// </summary>
    [ObservableProperty] private bool _byte3Bit1Val0 = true;

    /// <summary>
    /// 当前通道开锁时发声光提示
    /// </summary>
    [ObservableProperty] private bool _byte3Bit1Val1;

    /// <summary>
    /// 不为锁体安装防拆报警开关
    /// </summary>
    [ObservableProperty] private bool _byte3Bit3;

    /// <summary>
    /// 当前通道关锁后锁体开启防拆报警开关
    /// </summary>
    [ObservableProperty] private bool _byte3Bit3Val0 = true;

    /// <summary>
    /// 当前通道锁体不开启防拆报警开关
    /// </summary>
    [ObservableProperty] private bool _byte3Bit3Val1;
    #endregion

    /// <summary>
    /// 本可选持卡人集合
    /// </summary>
    [ObservableProperty] private ObservableCollection<Employees> _employees = [];

    /// <summary>
    /// 本可选持卡人之选中项
    /// </summary>
    [ObservableProperty] private Employees? _selectedEmployees;

    /// <summary>
    /// 设置到期日期
    /// </summary>
    [ObservableProperty] private DateTime _expirationDate = DateTime.Now.AddDays(2);

    /// <summary>
    /// 备忘录
    /// </summary>
    [ObservableProperty] private string? _remark;

    /// <summary>
    /// 替换员工卡更换序号
    /// </summary>
    [ObservableProperty] private int _replaceNo;

    /// <summary>
    /// 替换最后一张未失效的卡片
    /// </summary>
    [ObservableProperty] private bool _replaceLastOne;

    /// <summary>
    /// 替换最后一张未失效的卡片
    /// </summary>
    [ObservableProperty] private bool _replaceLastOneIsEnabled;

    /// <summary>
    /// 初始化构造函数
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="sysPowerServices"></param>
    /// <param name="systemConfigService"></param>
    /// <param name="readerService"></param>
    /// <param name="checkRewriterService"></param>
    /// <param name="forbidCardTypes"></param>
    /// <param name="clientVar"></param>
    public LockSettingViewModel(HttpClient httpClient,SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ForbidCardTypes forbidCardTypes, ClientVar clientVar)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _systemConfigService = systemConfigService;
        _readerService = readerService;
        _readerCheckService = checkRewriterService;
        _forbidCardTypesService = forbidCardTypes;
        _forbidClientVar = clientVar;
    }

    /// <summary>
    /// 判断是否有打开权限
    /// </summary>
    /// <param name="showError">是否展示错误对话框</param>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Asks the server for permission code 26. Loaded uses the result to block the whole page,
        // and MakeCard asks again before every card it writes.
        var hasAdminPower = await _sysPowerServices.GetPower(26);
        if (hasAdminPower.Succeeded)
        {
            return true;
        }

        // With showError false, the caller only gets false and no dialog is shown.
        if (showError)
        {
            _ = await View.ShowError(hasAdminPower.Errors!);
        }
        return false;
    }

    /// <summary>
    /// 页面加载完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object? sender, EventArgs e)
    {
        // 检查是否有打开权限
        if (!await HasPower())
        {
            // Returning here skips the config, employee and card-type loading, so the rest of the
            // page stays empty.
            View.ShowNoAccessPage();
            return;
        }
        // ??= means only the first successful Loaded call fetches the config. Later loads reuse
        // the cached object.
        _systemConfig ??= await _systemConfigService.GetConfigAsync();

        // 员工集合
        {
            var employeesResult = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
            if (!employeesResult.Succeeded)
            {
                // A failed employee fetch ends Loaded early, so the replacement number, the
                // card-type lists and the firmware check are not set up on this load.
                _ = await View.ShowError(employeesResult.Errors!);
                return;
            }
            // ClearAll comes before AddRange so that reloading the page replaces the list instead
            // of adding duplicates.
            Employees.ClearAll().AddRange(employeesResult.Data!.ToArray());
        }

        // The number depends on GetCardType, so it is fetched for whichever card kind
        // SelectedIndex currently points at.
        await GetReplaceNo(ReplaceLastOne);

        // 初始化禁开卡类列表
        {
            // Both lists get their own copy of the same service items. This lets the forbid and
            // allow selections change independently.
            ForbidCardTypes.ClearAll().AddRange(_forbidCardTypesService.Items.ToArray());
            SelectedForbidCardType = ForbidCardTypes.FirstOrDefault();

            AllowCardTypes.ClearAll().AddRange(_forbidCardTypesService.Items.ToArray());
            SelectedAllowCardType = AllowCardTypes.FirstOrDefault();
            // Makes "disable key card" the default option. Through NotifyPropertyChangedFor this
            // also enables the unblocking-date control.
            DisableKeyCard = true;
        }

        // 根据固件版本决定是否显示参数设置卡选项
        CheckParaSettingCardIsEnabled();
    }

    /// <summary>
    /// 检查固件版本以决定参数设置卡功能是否可用
    /// </summary>
    public void CheckParaSettingCardIsEnabled()
    {
        // Any exception in the version parsing or the file lookup ends in the catch, which turns
        // the feature off. For example, a firmware string shorter than four characters makes
        // Substring throw.
        try
        {
            // 依赖读卡器固件版本来判断硬件是否支持参数设置卡功能
            if (_forbidClientVar.ReaderInfo.HasValue)
            {
                // 检查固件版本是否满足要求
                string str = _forbidClientVar.ReaderInfo.Value.appFwVersion;
                // This drops the first character and the last three characters of the firmware
                // version string. For example, "X9.1abc" gives "9.1". The result is compared as
                // a version number against 9.1.
                string versionString = str.Substring(1, str.Length - 3 - 1);
                // TryParse failing, for example on an empty remainder, also gives false here, not
                // an exception.
                ParaSettingCardIsEnabled = Version.TryParse(versionString, out var fwVersion) && fwVersion >= new Version(9, 1);
            }

            // 检查LockSDK.dll版本是否满足要求
            System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(AppContext.BaseDirectory + "\\dlls" + "\\LockSDK.dll");
            // If reader info is absent, the flag keeps its previous value and is only narrowed by
            // this DLL build check. A build below 2026 always turns it off.
            int build = fileVersionInfo.FileBuildPart;
            ParaSettingCardIsEnabled = ParaSettingCardIsEnabled && build >= 2026;
        }
        catch (Exception)
        {
            ParaSettingCardIsEnabled = false;
        }
    }

    /// <summary>
    /// 根据选中的卡片类型索引得到卡片类型代码
    /// </summary>
    /// <returns></returns>
    private byte GetCardType()
    {
        // Index 0 maps to code 18 and any other index maps to code 23. MakeCard compares the
        // result against 18 to pick the card-writing method.
        return SelectedIndex == 0 ? (byte)18 : (byte)23;
    }

    /// <summary>
    /// 替换最后一张未失效的卡片()
    /// </summary>
    [RelayCommand]
    public async Task ReplaceLast()
    {
        // The confirmation is asked only when the box is being checked. Unchecking needs no
        // confirmation.
        if (ReplaceLastOne)
        {
            var result = await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"]);
            if (result != System.Windows.Forms.DialogResult.Yes)
            {
                // Declining reverts the checkbox, so the replacement number below is fetched as
                // for a normal card.
                ReplaceLastOne = false;
            }
        }

        // Runs after every toggle, so ReplaceNo always matches the current checkbox state.
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// 计算替换序号
    /// </summary>
    /// <param name="isReplaceOld"></param>
    /// <returns></returns>
    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        // The server gets the card type code and the replace-old flag, and returns a byte sequence
        // number.
        var replaceNo = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto(GetCardType(), isReplaceOld));
        if (!replaceNo.Succeeded)
        {
            // On failure ReplaceNo keeps its old value, and false tells the card writers to stop
            // before writing.
            _ = await View.ShowError(replaceNo.Errors!);
            return false;
        }

        ReplaceNo = replaceNo.Data!;
        return true;
    }

    /// <summary>
    /// 制作锁体设置卡/参数设置卡
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task MakeCard()
    {
        // The permission is checked again here with an error dialog, because it may have changed
        // since the page was loaded.
        if (!await HasPower()) { return; }

        #region 校验
        //有效期校验
        if (_systemConfig?.CheckDateValid is true && !_readerService.CheckValidDateTime(ExpirationDate))
        {
            // This check runs only when the config's CheckDateValid is true. The reader service
            // decides whether ExpirationDate is acceptable.
            _ = await View.ShowError(L.Text["无效的有效期"]);
            return;
        }

        //检验持卡人是否已经选择
        if (_systemConfig?.CheckSpecialCardUser is true && SelectedEmployees is null)
        {
            // A holder is required only when CheckSpecialCardUser is set. Otherwise the record is
            // saved with null user fields.
            _ = await View.ShowError(L.Text["持卡人不能为空"]);
            return;
        }

        if (await View.ShowConfirm(L.Text["是否确定要制作锁体设置卡?"]) is not System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // Any code other than 18, meaning SelectedIndex is not 0, goes to the parameter card path.
        if (GetCardType() == 18)
        {
            await MakeLockSettingCard();
        }
        else
        {
            await MakeParaSettingCard();
        }
        #endregion
    }

    /// <summary>
    /// 制作锁体设置卡
    /// </summary>
    /// <returns></returns>
    private async Task MakeLockSettingCard()
    {
        Loading? loading = null;
        try
        {
            // The loading overlay and the IsMakingCard flag are both released in finally,
            // including on every early return below.
            loading = View.ShowLoading();
            // Checks that the reader is ready to issue a card; returning false stops the write.
            if (await _readerCheckService.PreparedIssue(View) is false) { return; }
            // Fetches the number again right before writing, so the card carries the server's
            // current value and not the one shown when the page loaded.
            if (await GetReplaceNo(ReplaceLastOne) is false) { return; }
            // Set only after the preparation checks pass. The finally block clears it on every
            // exit path.
            _forbidClientVar.IsMakingCard = true;

            // day collects the flag value sent to the SDK. forbidCardType stays 0 unless one of
            // the card-type options is chosen.
            int day = 0;
            int forbidCardType = 0;

            // 声光通道注册模式
            if (ChanelMode)
            {
                // Because this is an else-if chain, only the first checked option adds its value.
                // For example, checking both ChanelMode and CancelSoundHint still gives day = 16.
                day += 16;
            }
            // 无声提示
            else if (CancelSoundHint)
            {
                day += 1024;
            }
            // 关闭语音提示
            else if (DisableWarning)
            {
                day += 32;
            }
            // 开门后立即落锁
            else if (LockAtOnceAfterOpened)
            {
                day += 256;
            }
            // 不判读锁状态
            else if (NoDbLock)
            {
                day += 512;
            }
            // 二次验证声光提示
            else if (DoubleLockHint)
            {
                day += 4096;
            }
            //设置禁开钥匙卡锁体
            else if (DisableKeyCard)
            {
                if (SelectedForbidCardType is null)
                {
                    _ = await View.ShowError(L.Text["请选择禁止开锁的卡类型"]);
                    return;
                }

                // The forbid and allow options add the same flag, 262144. They are told apart only
                // by the type code sent.
                forbidCardType = SelectedForbidCardType.TypeCode;
                day += 262144;
            }
            //设置仅允许指定卡类型开锁
            else if (DisableLock)
            {
                if (SelectedAllowCardType is null)
                {
                    _ = await View.ShowError(L.Text["请选择允许开锁的卡类型"]);
                    return;
                }

                // Adding 128 marks the type as allowed. For example, type code 5 is sent as 133
                // here but as 5 when it is forbidden.
                forbidCardType = SelectedAllowCardType.TypeCode + 128;
                day += 262144;
            }
            //设置日时段
            else if (SetChanelTimePeriod)
            {
                // The comparisons use the getter defaults, so unset slots count as 00:00, with
                // slot 1 ending at 23:59. Slots left unset therefore pass this check.
                if (STime1 > ETime1)
                {
                    _ = await View.ShowError(L.Text["时段1时间范围错误"]);
                    return;
                }
                if (STime2 > ETime2)
                {
                    _ = await View.ShowError(L.Text["时段2时间范围错误"]);
                    return;
                }
                if (STime3 > ETime3)
                {
                    _ = await View.ShowError(L.Text["时段3时间范围错误"]);
                    return;
                }
                day += 8388608;
            }

            //制卡的时间
            DateTime checkInDate = DateTime.Now;

            string cardCode;
            // A write failure asks the user to retry. Yes repeats the whole write with the same
            // parameters and the same checkInDate; No leaves without saving a record.
            while (true)
            {
                var makeCardResult = await _readerService.LS_MakeLockSettingCardEx1(
                    0,
                    forbidCardType,
                    UnblockingDate,
                    checkInDate,
                    ExpirationDate,
                    0,
                    "",
                    day,
                    ReplaceNo,
                    STime1!.Value,
                    ETime1!.Value,
                    STime2!.Value,
                    ETime2!.Value,
                    STime3!.Value,
                    ETime3!.Value);

                // A status of 0 means failure. The SDK's message is translated for the dialog.
                if (makeCardResult.Status == 0)
                {
                    var result = await View.ShowConfirm(makeCardResult.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        continue;
                    }
                    return;
                }
                cardCode = makeCardResult.Data!;
                break;
            }

            // Reads the card back so the record can use the expiry date actually stored on the
            // card.
            var cardInfoResult = await _readerService.LS_GetCardInformation();
            if (cardInfoResult.Status == 0)
            {
                // The card has already been written at this point, but no record is saved when the
                // read-back fails.
                _ = await View.ShowError(cardInfoResult.Message.TranslateErrorX());
                return;
            }

            //设置到期时间
            ExpirationDate = cardInfoResult.Data!.EDateTime.ToDateTime();

            // CheckOutDate uses the read-back ExpirationDate. Remark gets the forbid type,
            // unblocking date and flags appended; a null Remark just leaves the appended text.
            MakeCardRecord makeCardRecord = new()
            {
                CardCode = cardCode,
                CardTypeCode = (byte)18,
                CardType = "LOCK_SETTING_CARD",
                UserID = SelectedEmployees?.EmpID,
                UserName = SelectedEmployees?.EmpName,
                IDCode = SelectedEmployees?.EmpID,
                IDType = "Others",
                Operator = _forbidClientVar.UserId,
                CheckInDate = checkInDate,
                CheckOutDate = ExpirationDate,
                AreaList = 0.ToString(),
                TimeSection1 = $"{STime1?.ToString("HH:mm:ss")}-{ETime1?.ToString("HH:mm:ss")}",
                TimeSection2 = $"{STime2?.ToString("HH:mm:ss")}-{ETime2?.ToString("HH:mm:ss")}",
                TimeSection3 = $"{STime3?.ToString("HH:mm:ss")}-{ETime3?.ToString("HH:mm:ss")}",
                ReplaceNo = (byte)ReplaceNo,
                Remark = Remark + $" ForbidCardType:{forbidCardType},UnblockingDate:{UnblockingDate},CardFlags:{day} "
            };

            // Posts to the same endpoint as the parameter card path. The two are told apart by
            // CardTypeCode and CardType.
            var cardRecord = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeLockSettingCardRecord", makeCardRecord);
            if (!cardRecord.Succeeded)
            {
                // A failed post shows the server errors, and the success message is skipped.
                _ = await View.ShowError(cardRecord.Errors!);
                return;
            }

            //UI提示制卡成功
            ReplaceLastOne = false;
            // ReplaceLastOne is cleared just before this so the next card does not replace old
            // cards again. ReplaceNo is not fetched again here; the next write refreshes it.
            _ = await View.ShowInfo(L.Text["制卡成功"]);
        }
        finally
        {
            // Runs on every exit from the try, including the early returns, so the overlay closes
            // and the shared flag is cleared.
            loading?.Dispose();
            _forbidClientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// 制作参数设置卡
    /// </summary>
    /// <returns></returns>
    private async Task MakeParaSettingCard()
    {
        Loading? loading = null;
        try
        {
            loading = View.ShowLoading();
            // Uses the same preparation, numbering and IsMakingCard handling as
            // MakeLockSettingCard.
            if (await _readerCheckService.PreparedIssue(View) is false) { return; }
            if (await GetReplaceNo(ReplaceLastOne) is false) { return; }
            _forbidClientVar.IsMakingCard = true;
            {
                // mask marks which bits the card should change, and para_setting carries their
                // values. Bits that are not checked stay 0 in both.
                LockSDK.Api.Models.SYS_PARA_SETTING para_setting = new();
                LockSDK.Api.Models.MASK_T mask = new();

                // 状态栏提示字符串
                if (Byte1Bit2)
                {
                    // Each mask value is 1 shifted by the bit number: bit 2 gives 4, and bit 7
                    // gives 128. Checking Byte1Bit2 and Byte1Bit7 makes msk1 = 4 | 128 = 132.
                    mask.msk1 |= 4;
                    // The written bit is 0 when the Val0 option is set and 1 otherwise. The same
                    // rule is used for every option below.
                    para_setting.BY1.b2 = (byte)(Byte1Bit2Val0 ? 0 : 1);
                }

                // 退卡标志,退卡时锁体提示内容
                if (Byte1Bit3)
                {
                    mask.msk1 |= 8;
                    para_setting.BY1.b3 = (byte)(Byte1Bit3Val0 ? 0 : 1);
                }

                // 1记录撤防事件
                if (Byte1Bit4)
                {
                    mask.msk1 |= 16;
                    para_setting.BY1.b4 = (byte)(Byte1Bit4Val0 ? 0 : 1);
                }

                // 显示确认界面
                if (Byte1Bit7)
                {
                    mask.msk1 |= 128;
                    para_setting.BY1.b7 = (byte)(Byte1Bit7Val0 ? 0 : 1);
                }

                // 超过单通道有效次数停止开锁
                if (Byte2Bit5)
                {
                    // msk2 uses the same scheme: bit 5 gives 32 and bit 6 gives 64.
                    mask.msk2 |= 32;
                    para_setting.BY2.b5 = (byte)(Byte2Bit5Val0 ? 0 : 1);
                }

                // 声光提示之后锁体自动落锁
                if (Byte2Bit6)
                {
                    mask.msk2 |= 64;
                    para_setting.BY2.b6 = (byte)(Byte2Bit6Val0 ? 0 : 1);
                }

                //按照离线记录上传模式
                if (Byte3Bit1)
                {
                    // msk3 uses the same scheme: bit 1 gives 2 and bit 3 gives 8.
                    mask.msk3 |= 2;
                    para_setting.BY3.b1 = (byte)(Byte3Bit1Val0 ? 0 : 1);
                }

                // 不为锁体安装防拆报警开关
                if (Byte3Bit3)
                {
                    mask.msk3 |= 8;
                    para_setting.BY3.b3 = (byte)(Byte3Bit3Val0 ? 0 : 1);
                }
                DateTime checkInDate = DateTime.Now;

                string cardCode;
                while (true)
                {
                    // Uses the same retry loop as the lock setting card: status 0 means failure,
                    // and Yes repeats the write with the same settings.
                    var m_retStr =
                        await _readerService.LS_MakeParaSettingCard(para_setting, mask, 1);
                    if (m_retStr.Status == 0)
                    {
                        var result = await View.ShowConfirm(m_retStr.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            continue;
                        }
                        return;
                    }
                    cardCode = m_retStr.Data!;
                    break;
                }

                // This path has no read-back, so CheckOutDate is the ExpirationDate from the date
                // picker.
                MakeCardRecord makeCardRecord = new()
                {
                    CardCode = cardCode,
                    CardTypeCode = (byte)23,
                    CardType = "PARA_SETTING_CARD",
                    UserID = SelectedEmployees?.EmpID,
                    UserName = SelectedEmployees?.EmpName,
                    IDCode = SelectedEmployees?.EmpID,
                    IDType = "Others",
                    Operator = _forbidClientVar.UserId,
                    CheckInDate = checkInDate,
                    CheckOutDate = ExpirationDate,
                    AreaList = 0.ToString(),
                    ReplaceNo = (byte)ReplaceNo,
                    Remark = Remark
                };

                // Saved through the same endpoint as the lock setting card, with code 23 and type
                // PARA_SETTING_CARD.
                var cardRecord = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeLockSettingCardRecord", makeCardRecord);
                if (!cardRecord.Succeeded)
                {
                    _ = await View.ShowError(cardRecord.Errors!);
                    return;
                }

                //UI提示制卡成功
                ReplaceLastOne = false;
                // ReplaceLastOne was cleared just before this, as in the lock setting path.
                _ = await View.ShowInfo(L.Text["制卡成功"]);
            }
        }
        finally
        {
            loading?.Dispose();
            // Clears the shared flag even when the write was cancelled or failed.
            _forbidClientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// 折叠替换卡片按钮
    /// </summary>
    [RelayCommand]
    public void Toggle()
    {
        // Flips only whether the replace checkbox is enabled. Its checked state and ReplaceNo are
        // left as they are.
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
