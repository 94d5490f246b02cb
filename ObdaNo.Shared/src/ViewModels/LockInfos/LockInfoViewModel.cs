/*
 * Reads one lock's data through the card reader SDK and exposes it as observable properties for a
 * view. Loading the view runs ReadLockInfo. That method sets the shared reading flag, blanks the
 * display with ClearInfo and checks that a usable reader is present. It then decodes the lock's
 * flag bytes, setting bit masks, replacement card list and summer-time strings into the
 * properties. The room name comes from a server lookup by lock number, and card type and calendar
 * codes become display names through injected lookup lists. The shared reading flag is reset in a
 * finally block whether the read succeeds, returns early or throws.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using LockSDK.Service;
using System.Net.Http;
using System.Runtime.InteropServices;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.LockInfos;

/// <summary>
/// 锁信息
/// </summary>
public partial class LockInfoViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{

    /// <summary>
    /// Used only for the room-name lookup by lock number during ReadLockInfo.
    /// </summary>
    private readonly HttpClient httpClient;
    /// <summary>
    /// The four lookup lists map numeric codes to display names: card type codes for the
    /// allow/forbid card, and month, week-of-month and weekday codes for the summer-time strings.
    /// </summary>
    private readonly ForbidCardTypes forbidCardTypes;
    private readonly Months months;
    private readonly MonthWeeks monthWeeks;
    private readonly WeekDays weekDays;
    /// <summary>
    /// Performs the actual data card read that supplies every decoded value.
    /// </summary>
    private readonly ReaderService readerService;
    /// <summary>
    /// Shared client state: ReadLockInfo reads the current card type code and the hand sim
    /// connection status from it, and it holds the IsReadingCard flag that this class sets and
    /// clears.
    /// </summary>
    private readonly ClientVar clientVar;


    public LockInfoViewModel(HttpClient httpClient, ForbidCardTypes forbidCardTypes,
        Months months, MonthWeeks monthWeeks, WeekDays weekDays,
        ReaderService readerService, ClientVar clientVar
        ) : base()
    {


        this.httpClient = httpClient;
        this.forbidCardTypes = forbidCardTypes;
        this.months = months;
        this.monthWeeks = monthWeeks;
        this.weekDays = weekDays;
        this.readerService = readerService;
        this.clientVar = clientVar;
        // -1 is the value shown while no lock data has been read. ClearInfo restores it, and a
        // successful read replaces it with 0 or 1 from iSysPara bit 16, or with BY1.b2 when the
        // old-format branch applies.
        MotorDirection = -1;
    }

    #region 属性

    /// <summary>
    /// 楼
    /// </summary>
    [ObservableProperty]
    string building;

    /// <summary>
    /// 禁用卡
    /// </summary>
    [ObservableProperty]
    bool disableCardIsChecked;

    /// <summary>
    /// 禁用卡类型
    /// </summary>
    [ObservableProperty]
    string forbidCard;

    /// <summary>
    /// 层
    /// </summary>
    [ObservableProperty]
    string layer;

    /// <summary>
    /// 锁号
    /// </summary>
    [ObservableProperty]
    string lockNo;

    /// <summary>
    /// 允许卡
    /// </summary>
    [ObservableProperty]
    bool forbidLockIsChecked;

    /// <summary>
    /// 允许卡类型
    /// </summary>
    [ObservableProperty]
    string allowCard;

    /// <summary>
    /// 房间号
    /// </summary>
    [ObservableProperty]
    string roomName;

    /// <summary>
    /// 房号掩码
    /// </summary>
    [ObservableProperty]
    string lockMaskCode;

    /// <summary>
    /// 解禁时间
    /// </summary>
    [ObservableProperty]
    string unblockingTime;

    /// <summary>
    /// Lock内部设置
    /// </summary>
    [ObservableProperty]
    string lockSettingHex;

    /// <summary>
    /// 授权区域
    /// </summary>
    [ObservableProperty]
    string areaList;

    /// <summary>
    /// 替换卡为禁止开卡
    /// </summary>
    [ObservableProperty]
    bool replaceFuncIsChecked;

    /// <summary>
    /// 门开报警禁用
    /// </summary>
    [ObservableProperty]
    bool disableWarningLockFalse;

    /// <summary>
    /// 启用锁舌
    /// </summary>
    [ObservableProperty]
    bool chanelMode;

    /// <summary>
    /// 所有卡均可开启双锁
    /// </summary>
    [ObservableProperty]
    bool allCardCanOpenDBLock;

    /// <summary>
    /// 双锁状态提示
    /// </summary>
    [ObservableProperty]
    bool doubleLockHint;
    /// <summary>
    /// 关闭记录按键提示音
    /// </summary>
    [ObservableProperty]
    bool disableSoundOnAction;
    /// <summary>
    /// 开门锁按键确认
    /// </summary>
    [ObservableProperty]
    bool pressHandleOnOpenToLock;

    /// <summary>
    /// 通道开放时段
    /// </summary>
    [ObservableProperty]
    string chanelTime;

    /// <summary>
    /// 启用夏令时
    /// </summary>
    [ObservableProperty]
    string summerStart;

    /// <summary>
    /// 禁用夏令时
    /// </summary>
    [ObservableProperty]
    string summerEnd;

    /// <summary>
    /// 设定Lock时工作时间范围
    /// </summary>
    [ObservableProperty]
    string lockTime;

    /// <summary>
    /// 停用替换卡时段
    /// </summary>
    [ObservableProperty]
    string lockReplaceTime;

    /// <summary>
    /// 低电量
    /// </summary>
    [ObservableProperty]
    bool lowVol;

    /// <summary>
    /// 电池可开启次数
    /// </summary>
    [ObservableProperty]
    int? canOpenTimes;

    /// <summary>
    /// 双锁锁定
    /// </summary>
    [ObservableProperty]
    bool dBLocked;

    /// <summary>
    /// 门已经打开
    /// </summary>
    [ObservableProperty]
    bool lockOpened;

    /// <summary>
    /// Lock当前状态
    /// </summary>
    [ObservableProperty]
    string lockStatusHex;

    /// <summary>
    /// 功能卡
    /// </summary>
    [ObservableProperty]
    CardReplaceNoDto cardReplaceNoDto;

    /// <summary>
    /// Backing field for a hand-written property that raises change notification through
    /// SetProperty rather than the ObservableProperty generator, so assignments in ClearInfo and
    /// ReadLockInfo still update the view.
    /// </summary>
    string _lockInfoVersion;

    /// <summary>
    /// currentVersion
    /// </summary>
    public string lockInfoVersion
    {
        get => _lockInfoVersion;
        set => SetProperty(ref _lockInfoVersion, value);
    }

    /// <summary>
    /// Stays null when the lock reports a battery level of 0, so a zero reading shows as no value
    /// instead of 0.
    /// </summary>
    float? _batteryLevel;

    /// <summary>
    /// 电池实时电压
    /// </summary>
    public float? batteryLevel
    {
        get => _batteryLevel;
        set => SetProperty(ref _batteryLevel, value);
    }

    /// <summary>
    /// 电机是否反转
    /// 1:反转,其他为正转
    /// </summary>
    [ObservableProperty]
    int motorDirection;

    /// <summary>
    /// 禁用刷卡闪红灯
    /// </summary>
    [ObservableProperty]
    bool disableCardFlashRed;

    /// <summary>
    /// 禁用舌簧锁报警
    /// </summary>
    [ObservableProperty]
    bool disableDeadBoltAlert;

    /// <summary>
    /// 關閉撬鎖報警。
    /// </summary>
    [ObservableProperty]
    bool disableLatchFakeLockAlarm;

    /// <summary>
    /// 保存刷卡记录
    /// </summary>
    [ObservableProperty]
    bool saveCardSwipeRecord;

    /// <summary>
    /// 啟用低電量卡片檢測
    /// </summary>
    [ObservableProperty]
    bool enableLowPowerCardCheck;

    /// <summary>
    /// Set from iSysPara bit 20, or from BY3.b1 of the packed system settings when iSysPara is at
    /// most 1 &lt;&lt; 16.
    /// </summary>
    [ObservableProperty]
    bool saveInnerHandleRecord;

    /// <summary>
    /// Set from iSysPara bit 21, or from BY3.b3 of the packed system settings when iSysPara is at
    /// most 1 &lt;&lt; 16.
    /// </summary>
    [ObservableProperty]
    bool disableKeyInitialization;

    /// <summary>
    /// Set only from iSysPara bit 22; the old-format branch does not overwrite it.
    /// </summary>
    [ObservableProperty]
    bool remoteUnlock;

    /// <summary>
    /// 門常開
    /// </summary>
    [ObservableProperty]
    bool passageNormallyOpen;

    /// <summary>
    /// 硬體版本
    /// </summary>
    [ObservableProperty]
    string hardWareVer;

    /// <summary>
    /// 軟體版本
    /// </summary>
    [ObservableProperty]
    string softwareVer;

    /// <summary>
    /// Datecode
    /// </summary>
    [ObservableProperty]
    string dateCode;
    #endregion
    /// <inheritdoc />
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Each time the view loads it triggers a fresh read, so the display reflects whatever card
        // or reader is present at that moment.
        await ReadLockInfo();
    }

    /// <summary>
    /// 清除信息
    /// </summary>
    public void ClearInfo()
    {
        // Resets each displayed property to null, false or -1. ReadLockInfo depends on this: it
        // sets only one of AllowCard and ForbidCard and skips absent summer-time strings, so stale
        // values from a previous lock would otherwise remain.
        Building = null;
        DisableCardIsChecked = false;
        ForbidCard = null;
        Layer = null;
        LockNo = null;
        ForbidLockIsChecked = false;
        AllowCard = null;
        RoomName = null;
        LockMaskCode = null;
        UnblockingTime = null;
        LockSettingHex = null;
        AreaList = null;
        ReplaceFuncIsChecked = false;
        DisableWarningLockFalse = false;
        ChanelMode = false;
        AllCardCanOpenDBLock = false;
        DoubleLockHint = false;
        DisableSoundOnAction = false;
        PressHandleOnOpenToLock = false;
        ChanelTime = null;
        SummerStart = null;
        SummerEnd = null;
        LockTime = null;
        LockReplaceTime = null;
        LowVol = false;
        CanOpenTimes = null;
        DBLocked = false;
        LockOpened = false;
        LockStatusHex = null;
        CardReplaceNoDto = null;
        lockInfoVersion = null;
        batteryLevel = null;
        // -1 rather than 0, because 0 is a valid decoded direction.
        MotorDirection = -1;
        DisableCardFlashRed = false;
        DisableDeadBoltAlert = false;
        DisableLatchFakeLockAlarm = false;
        SaveCardSwipeRecord = false;
        EnableLowPowerCardCheck = false;
        SaveInnerHandleRecord = false;
        DisableKeyInitialization = false;
        RemoteUnlock = false;
        PassageNormallyOpen = false;
        HardWareVer = null;
        SoftwareVer = null;
        DateCode = null;
    }

    #region 搜尋鎖相關資料
    /// <summary>
    /// 讀取鎖資訊
    /// </summary>
    [RelayCommand]
    public async Task ReadLockInfo()
    {
        try
        {
            // Set before any other work so the shared state reports a read in progress; the
            // finally block clears it on every exit path.
            clientVar.IsReadingCard = true;
            // Clearing first means an early return on error leaves a blank display rather than a
            // previous lock's data.
            ClearInfo();
            // Any card type code other than 10 requires the hand sim to be connected; otherwise an
            // error is shown and no read is attempted.
            if(clientVar.CurrCardTypeCode != 10)
            {
                if (clientVar.HandSimConnected != true) { await View.ShowError(L.Text["读取失败,请确认当前卡是专用数据卡或数据采集仪"]); return; }
            }
            // The loading indicator is disposed when this block exits, including on the early
            // return after a failed read.
            using (this.ShowLoading("Loading"))
            {
                var result = await readerService.LS_ReadDataCard(0, 0, "", 0);
                // Status 0 means the read failed; the method returns with the display still blank
                // from ClearInfo.
                if (result.Status == 0) { await View.ShowError(L.Text["读取失败,请确认当前卡是专用数据卡或数据采集仪"]); return; }
                var lockInfo = result.Data;
                // Building and floor are left-padded to three digits, e.g. "5" becomes "005";
                // longer values are unchanged.
                Building = lockInfo.Building.PadLeft(3, '0');
                Layer = lockInfo.Floor.PadLeft(3, '0');
                LockNo = lockInfo.RoomNo;
                // If the response is null, not successful or carries no data, the lock number
                // itself is used as the room name.
                var resultDto = await httpClient.PostAsync<ObdaNo.Domain.Model.Entities.RoomInfo>($"/Api/RoomInfo/ReadByLockNo/" + LockNo);
                if (resultDto != null && resultDto.Succeeded == true && resultDto.Data != null)
                {
                    RoomName = resultDto.Data.RoomName;
                }
                else
                {
                    RoomName = LockNo;
                }
                LockMaskCode = lockInfo.RoomMask;
                // Shows the raw setting mask prefixed with 0x; the individual LockSetting bits are
                // decoded into booleans a few lines below.
                LockSettingHex = "0x"+ lockInfo.LockSetting.ToHex(4);
                AreaList = lockInfo.cAreaList;
                LockReplaceTime = lockInfo.StopTime;
                LockTime = lockInfo.LockTime;
                // Bits 0, 1 and 2 of the first flag byte give low voltage, double-locked and
                // door-open. Each compare uses the mask's own value (1, 2, 4). For example, a flag
                // byte of 5 gives LowVol and LockOpened true and DBLocked false.
                LowVol = (lockInfo.sysFlags[0] & 1 << 0) == 1;
                DBLocked = (lockInfo.sysFlags[0] & 1 << 1) == 2;
                LockOpened = (lockInfo.sysFlags[0] & 1 << 2) == 4;
                CanOpenTimes = lockInfo.LowBatCnt;
                // The two flag bytes are concatenated, byte 0 first, behind a single 0x prefix.
                LockStatusHex = "0x" + ((int)lockInfo.sysFlags[0]).ToHex(2) + ((int)lockInfo.sysFlags[1]).ToHex(2);
                lockInfoVersion = "0x" + lockInfo.lockInfoVersion.ToHex();
                batteryLevel = lockInfo.batteryLevel == 0 ? null : lockInfo.batteryLevel;
                // LockSetting masks used here: 32 door-open alarm disabled, 16 deadbolt mode, 1
                // replacement card becomes forbidden card, 512 every card opens the double lock,
                // 1024 key sound off, 256 handle press confirm, 4096 double-lock hint.
                DisableWarningLockFalse = (lockInfo.LockSetting & 32) == 32;
                ChanelMode = (lockInfo.LockSetting & 16) == 16;
                ReplaceFuncIsChecked = (lockInfo.LockSetting & 1) == 1;
                AllCardCanOpenDBLock = (lockInfo.LockSetting & 512) == 512;
                DisableSoundOnAction = (lockInfo.LockSetting & 1024) == 1024;
                PressHandleOnOpenToLock = (lockInfo.LockSetting & 256) == 256;
                DoubleLockHint = (lockInfo.LockSetting & 4096) == 4096;
                // A value of 0 means neither allow nor forbid mode, and both checkboxes stay false
                // from ClearInfo.
                if (lockInfo.iForbidCardType > 0)//有禁用卡/允許卡
                {
                    // Values from 0x80 up select allow mode, with the card type code in the
                    // remaining bits. For example, 0x83 gives allow type 3, while 0x03 gives
                    // forbid type 3.
                    if (lockInfo.iForbidCardType >= 0x80)
                    {
                        var allowCardTypeCode = lockInfo.iForbidCardType - 0x80;
                        var allowCardType = forbidCardTypes.Items.FirstOrDefault(c => c.TypeCode == allowCardTypeCode);
                        if (allowCardType == null)
                        {
                            AllowCard =  L.Text["未知类型卡片"];
                        }
                        else
                        {
                            AllowCard = allowCardType.TypeName;
                        }
                        ForbidLockIsChecked = true;
                    }
                    else
                    {
                        var forbidCardTypeCode = lockInfo.iForbidCardType;
                        var forbidCardType = forbidCardTypes.Items.FirstOrDefault(c => c.TypeCode == forbidCardTypeCode);
                        if (forbidCardType == null)
                        {
                            ForbidCard = L.Text["未知类型卡片"];
                        }
                        else
                        {
                            ForbidCard = forbidCardType.TypeName;
                        }
                        DisableCardIsChecked = true;
                    }
                    // The unblocking time applies to both modes and is only set when one of them
                    // is active.
                    UnblockingTime = lockInfo.cForbidDateTime;
                }
                //cReplaceNoList
                var cardReplaceNoDto = new CardReplaceNoDto();
                var replaceNos = lockInfo.cReplaceNoList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                for (int i = 0; i < replaceNos.Length; i++)
                {
                    var no = replaceNos[i].ToInt();
                    switch (i)
                    {
                        case 2:
                            cardReplaceNoDto.FloorCard = no;
                            break;
                        case 3:
                            cardReplaceNoDto.BuildingCard = no;
                            break;
                        case 4:
                            break;
                        case 5:
                            cardReplaceNoDto.ChiefCard = no;
                            break;
                        case 12:
                            cardReplaceNoDto.TimeStopCard = no;
                            break;
                        case 13:
                            break;
                        case 14:
                            cardReplaceNoDto.CheckoutCard = no;
                            break;
                        case 15:
                            break;
                        case 16:
                            cardReplaceNoDto.ManageCard = no;
                            break;
                        case 17:
                            cardReplaceNoDto.StaffCard = no;
                            break;
                        case 18:
                            cardReplaceNoDto.LockSettingCard = no;
                            break;
                        case 19:
                            cardReplaceNoDto.BackupCard = no;
                            break;
                        default:
                            break;
                    }
                }
                // The object is fully built before being assigned, so the view receives a single
                // change notification with all fields set.
                CardReplaceNoDto = cardReplaceNoDto;
                // Three opening windows are rendered as "start~end", separated by semicolons, in
                // order 1, 2, 3.
                ChanelTime = $"{lockInfo.StartTime1}~{lockInfo.EndTime1};{lockInfo.StartTime2}~{lockInfo.EndTime2};{lockInfo.StartTime3}~{lockInfo.EndTime3}";


                // The string is expected to hold at least three '|'-separated fields. The month
                // code comes from the first field, week and day codes from the first two
                // characters of the second field, and the hour from the third field.
                if (lockInfo.cSummerTimeStart.IsNotNullOrWhiteSpace())
                {
                    var temp = lockInfo.cSummerTimeStart.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    int month = temp[0].ToInt();
                    var monthStr = months.Items.FirstOrDefault(m => m.TypeCode == month)?.TypeName ?? month.ToString();
                    // Each code is looked up in its list; when no entry matches, the number's own
                    // text is shown instead.
                    int week = temp[1][0].ToInt();
                    var weekStr = monthWeeks.Items.FirstOrDefault(w => w.TypeCode == week)?.TypeName ?? week.ToString();
                    int day = temp[1][1].ToInt();
                    var dayStr = weekDays.Items.FirstOrDefault(w => w.TypeCode == day)?.TypeName ?? day.ToString();
                    // Only the hour is stored, so ":00" supplies the minutes.
                    var time = temp[2] + ":00";
                    SummerStart = $"{monthStr},{weekStr},{dayStr},{time}";
                }
                // Parsed exactly like the start string above.
                if (lockInfo.cSummerTimeEnd.IsNotNullOrWhiteSpace())
                {
                    var temp = lockInfo.cSummerTimeEnd.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    int month = temp[0].ToInt();
                    var monthStr = months.Items.FirstOrDefault(m => m.TypeCode == month)?.TypeName ?? month.ToString();
                    int week = temp[1][0].ToInt();
                    var weekStr = monthWeeks.Items.FirstOrDefault(w => w.TypeCode == week)?.TypeName ?? week.ToString();
                    int day = temp[1][1].ToInt();
                    var dayStr = weekDays.Items.FirstOrDefault(w => w.TypeCode == day)?.TypeName ?? day.ToString();
                    var time = temp[2] + ":00";
                    SummerEnd = $"{monthStr},{weekStr},{dayStr},{time}";
                }

                // iSysPara bits 16 to 22 carry these options. For example, 0x30000 sets
                // MotorDirection to 1 and DisableCardFlashRed to true.
                MotorDirection = (lockInfo.iSysPara & 1 << 16) == 1 << 16 ? 1 : 0;
                DisableCardFlashRed = (lockInfo.iSysPara & 1 << 17) == 1 << 17;
                SaveCardSwipeRecord = (lockInfo.iSysPara & 1 << 18) == 1 << 18;
                EnableLowPowerCardCheck = (lockInfo.iSysPara & 1 << 19) == 1 << 19;
                SaveInnerHandleRecord = (lockInfo.iSysPara & 1 << 20) == 1 << 20;
                DisableKeyInitialization = (lockInfo.iSysPara & 1 << 21) == 1 << 21;
                RemoteUnlock = (lockInfo.iSysPara & 1 << 22) == 1 << 22;
                // Bit 9 (0x200) gives the passage normally open flag, separate from the bit 16 to
                // 22 block.
                PassageNormallyOpen = (lockInfo.iSysPara & 0x200) == 0x200;

                // The byte form of cSysPara is zero-padded on the right to the struct's size
                // before conversion, so a short value still fills every struct byte, with missing
                // bits read as 0.
                var smartSetting = lockInfo.cSysPara.ToBytes().PadRight(Marshal.SizeOf<LockSDK.Api.Models.SYS_PARA_SETTING>(), 0).ToStruct <LockSDK.Api.Models.SYS_PARA_SETTING>();
                // These two alarm options always come from the packed struct, whatever the value
                // of iSysPara.
                DisableDeadBoltAlert = smartSetting.BY1.b4 == 1;
                DisableLatchFakeLockAlarm = smartSetting.BY1.b7 == 1;

                // At or below 1 << 16, six of the iSysPara-derived values are overwritten from the
                // packed struct. An iSysPara of exactly 0x10000 therefore first gives
                // MotorDirection 1 from bit 16 and then takes BY1.b2 instead. RemoteUnlock and
                // PassageNormallyOpen are not overwritten.
                if(lockInfo.iSysPara <= (1 << 16))//不是syspara 2
                {
                    MotorDirection = smartSetting.BY1.b2;
                    DisableCardFlashRed = (smartSetting.BY1.b3 == 1);
                    SaveCardSwipeRecord = (smartSetting.BY2.b5 == 1);
                    EnableLowPowerCardCheck = (smartSetting.BY2.b6 == 1);
                    SaveInnerHandleRecord = (smartSetting.BY3.b1 == 1);
                    DisableKeyInitialization = (smartSetting.BY3.b3 == 1);
                };
                // The version strings are copied as reported, without formatting.
                HardWareVer = lockInfo.HardwareVersion;
                SoftwareVer = lockInfo.FirmwareVersion;
                DateCode = lockInfo.DateCode;

            }
        }
        finally
        {
            // Runs even after an early return or an exception, so the shared reading flag is
            // always released.
            clientVar.IsReadingCard = false;
        }
    }
    #endregion
    /// <summary>
    /// Bound as a command so the view can close itself without code-behind.
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
