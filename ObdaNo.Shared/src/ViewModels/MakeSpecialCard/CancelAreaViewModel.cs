/*
 * Drives a screen that issues a card for clearing lock-area permissions, either for one chosen
 * area or for all areas. Loaded checks the region-clear power, caches the system config, fills the
 * employee and area lists from the HTTP API, then fetches a replace number for the clear-area card
 * type. MakeCard checks the power again, validates expiry and holder as the config requires,
 * fetches a fresh replace number, and writes the card through the lock SDK with a retry prompt. It
 * then reads the card back for its stored expiry and posts a record of the issue to the API. The
 * ReplaceLastOne flag is passed to every replace-number request, and ReplaceLast asks for
 * confirmation before that flag takes effect.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using LockSDK.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard
{
    /// <summary>
    /// 取消区域权限卡
    /// </summary>
    public partial class CancelAreaViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
    {
        /// <summary>
        /// 清除区域权限
        /// </summary>
        private const int RegionClearPowerCode = 24;

        /// <summary>
        /// 清除区域卡的卡类型代码
        /// </summary>
        private const byte ClearAreaCardTypeCode = 18;

        /// <summary>
        /// 读取卡片信息的代码
        /// </summary>
        private const int CardInformationCode = 1720210858;

        /// <summary>
        /// The reader service is cast to LockSdkDllService wherever SDK calls are made, so it must
        /// be that concrete type at runtime or those casts throw InvalidCastException.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly SysPowerServices _sysPowerServices;
        private readonly SystemConfigService _systemConfigService;
        private readonly ReaderService _readerService;
        private readonly CheckRewriterService _checkRewriterService;
        private readonly ClientVar _clientVar;
        /// <summary>
        /// Filled on the first Loaded and read by MakeCard for its CheckDateValid and
        /// CheckSpecialCardUser switches, so MakeCard relies on Loaded having run first.
        /// </summary>
        private SystemConfig _systemConfig;

        public CancelAreaViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ClientVar clientVar) : base()
        {
            _httpClient = httpClient;
            _sysPowerServices = sysPowerServices;
            _systemConfigService = systemConfigService;
            _readerService = readerService;
            _checkRewriterService = checkRewriterService;
            _clientVar = clientVar;
        }
        #region 属性

        /// <summary>
        /// 清除一个区域
        /// </summary>
        [ObservableProperty]
        bool _clearOneArea = true;
        /// <summary>
        /// 清除所有区域
        /// </summary>
        [ObservableProperty]
        bool _clearAllArea = false;


        /// <summary>
        /// 区域
        /// </summary>
        [ObservableProperty]
        ObservableCollection<AreaInfoDto> _areaInfos = [];


        /// <summary>
        /// 选中的区域
        /// </summary>
        [ObservableProperty]
        AreaInfoDto _selectedAreaInfo;

        /// <summary>
        /// 有效日
        /// </summary>
        [ObservableProperty]
        DateTime _expirationDate = DateTime.Now.AddDays(365);

        /// <summary>
        /// 人员
        /// </summary>
        [ObservableProperty]
        ObservableCollection<Employees> _employees = [];

        /// <summary>
        /// 选中的人员
        /// </summary>
        [ObservableProperty]
        Employees _selectedEmployees;


        /// <summary>
        /// 备注
        /// </summary>
        [ObservableProperty]
        string _remark;

        /// <summary>
        /// 自动挂失前卡
        /// </summary>
        [ObservableProperty]
        bool _replaceLastOne;

        /// <summary>
        /// 自动挂失前卡是否可用
        /// </summary>
        [ObservableProperty]
        bool _replaceLastOneIsEnabled;

        /// <summary>
        /// 允许替换旧卡的卡号
        /// </summary>
        [ObservableProperty]
        int _replaceNo;
        #endregion

        #region 方法
        /// <summary>
        /// Asks the power service about the region-clear power code with an empty second argument
        /// and returns true on success. Otherwise it shows the service's errors only when asked and
        /// returns false. Loaded and MakeCard both call it, so the power is checked again at issue
        /// time, not only when the screen opens.
        /// </summary>
        private async Task<bool> HasPower(bool showError = true)
        {
            var res = await _sysPowerServices.GetPower(RegionClearPowerCode, "");
            if (res.Succeeded)
                return true;
            if (showError)
            {
                await View.ShowError(res.Errors, "Error");
            }
            return false;
        }

        public override async Task Loaded(object sender, EventArgs e)
        {
            // Without the power the view switches to the no-access page and nothing else is
            // loaded.
            bool noAccess = !await HasPower();
            if (noAccess)
            {
                View.ShowNoAccessPage();
                return;
            }
            // The config is fetched once per view model, and later Loaded calls reuse the cached
            // copy.
            if (_systemConfig.IsNull())
                _systemConfig = await _systemConfigService.GetConfigAsync();


            // Employees load first. A failure here shows the error and stops, so the area list and
            // replace number are left as they were.
            var empRes = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
            if (!empRes.Succeeded)
            {
                await View.ShowError(empRes.Errors, "Error");
                return;
            }
            // The list is emptied and refilled rather than reassigned.
            Employees.ClearAll().AddRange(empRes.Data.ToArray());
            var areaInfoRes = await _httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
            if (!areaInfoRes.Succeeded)
            {
                await View.ShowError(areaInfoRes.Errors, "Error");
                return;
            }
            AreaInfos.ClearAll().AddRange(areaInfoRes.Data.ToArray());
            // Defaults the selection to the first area, or null when the API returned none.
            // MakeCard rejects a null selection in one-area mode.
            SelectedAreaInfo = AreaInfos.FirstOrDefault();
            // Requests the replace number with the current checkbox state, so ReplaceNo is filled
            // before any card is made.
            await GetReplaceNo(ReplaceLastOne);
            return;
        }
        [RelayCommand]
        public async Task ReplaceLast()
        {
            // Ticking the box needs a Yes in the confirmation, and any other answer unticks it.
            // The replace number is then requested again with the final state in every case, so
            // ReplaceNo follows the checkbox.
            if (ReplaceLastOne)
            {
                if (await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"].Value, "Question") != System.Windows.Forms.DialogResult.Yes)
                {
                    ReplaceLastOne = false;
                }
            }
            await GetReplaceNo(ReplaceLastOne);
        }

        /// <summary>
        /// Posts the clear-area card type code and the replace flag, then stores the returned byte
        /// in ReplaceNo. It returns false after showing errors so callers can stop. MakeCard casts
        /// ReplaceNo back to byte for the record, which loses nothing because the value came from a
        /// byte.
        /// </summary>
        async Task<bool> GetReplaceNo(bool isReplaceOld = false)
        {
            var res = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto(ClearAreaCardTypeCode, isReplaceOld));
            if (!res.Succeeded)
            {
                await View.ShowError(res.Errors, "Error");
                return false;
            }
            ReplaceNo = res.Data;
            return true;
        }
        /// <summary>
        /// 制卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task MakeCard()
        {
            try
            {
                if (!await HasPower()) return;
                if (_systemConfig.CheckDateValid == true && !((LockSdkDllService)_readerService).CheckValidDateTime(ExpirationDate))
                {
                    await View.ShowError(L.Text["无效的有效期"].Value, "Error");
                    return;
                }
                if (_systemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
                {
                    await View.ShowError(L.Text["持卡人不能为空"].Value, "Error");
                    return;
                }
                if (await View.ShowConfirm(L.Text["是否确定要制作清除区域卡?"].Value, "Question") != System.Windows.Forms.DialogResult.Yes)
                    return;

                // The loading indicator is disposed when the method scope ends, including on every
                // early return below.
                using var loading = View.ShowLoading("Loading");

                // Rewriter preparation must succeed before anything is written. The replace number
                // is then fetched again, so the card carries the current value even if it changed
                // since the screen loaded.
                if (!await _checkRewriterService.PreparedIssue(View))
                    return;
                if (!await GetReplaceNo(ReplaceLastOne))
                    return;
                // Set only after the checks above pass. The finally block clears it on every exit,
                // including early returns and exceptions.
                _clientVar.IsMakingCard = true;
                // forbidCardType stays 0, while area and flags depend on the mode. All areas gives
                // area 0 and flags 0x400000. One area gives that area's code as an int and flags
                // 0x100000. If neither option is set, both stay 0.
                int flags = 0;
                int forbidCardType = 0;
                int area = 0;
                if (ClearAllArea)
                {
                    area = 0;
                    flags += 0x400000;
                }
                else if (ClearOneArea)
                {
                    if (SelectedAreaInfo == null)
                    {
                        await View.ShowError(L.Text["请选择指定区域"].Value, "Error");
                        return;
                    }
                    area = (int)SelectedAreaInfo.AreaCode;
                    flags += 0x10_0000;
                }
                // date is the issue time. cardDate keeps the requested expiry before the read-back
                // overwrites ExpirationDate, and it is reused in the remark as UnblockingDate.
                var date = DateTime.Now;
                var cardDate = ExpirationDate;
                string macCode = null;
                // Loops until the SDK returns a nonzero status, which this code treats as success,
                // with the card code in Data. A zero status shows the translated message with a
                // retry prompt, and declining returns without saving a record.
                while (true)
                {
                    var cardRes = await ((LockSdkDllService)_readerService).LS_MakeLockSettingCard(area, forbidCardType, cardDate, date, ExpirationDate, 0, "", flags, ReplaceNo);
                    if (cardRes.Status != 0)
                    {
                        macCode = cardRes.Data;
                        break;
                    }
                    if (await View.ShowConfirm(cardRes.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"].Value) != System.Windows.Forms.DialogResult.Yes)
                    {
                        return;
                    }
                }

                // A zero status means failure here too. On success ExpirationDate is replaced with
                // the expiry the card actually stores, so the record and the screen show that
                // value instead of the requested one.
                var readCardRes = await ((LockSdkDllService)_readerService).LS_GetCardInformation(CardInformationCode);
                if (readCardRes.Status == 0)
                {
                    await View.ShowError(readCardRes.Message.TranslateErrorX(), "Error");
                    return;
                }
                ExpirationDate = readCardRes.Data.EDateTime.ToDateTime();
                // The holder fields are null when no employee is chosen. AreaList is "All" or the
                // area code left-padded to three characters, for example "7" becomes "007".
                var record = new MakeCardRecord()
                {
                    CardCode = macCode,
                    CardTypeCode = ClearAreaCardTypeCode,
                    CardType = "LOCK_SETTING_CARD",
                    UserID = SelectedEmployees?.EmpID,
                    UserName = SelectedEmployees?.EmpName,
                    IDCode = SelectedEmployees?.EmpID,
                    IDType = "Others",
                    Operator = _clientVar.UserId,
                    AreaList = ClearAllArea ? "All" : SelectedAreaInfo?.AreaCode.PadLeft(3, '0'),
                    CheckInDate = date,
                    CheckOutDate = ExpirationDate,
                    ReplaceNo = (byte)ReplaceNo,
                    Remark = $@"{Remark} ForbidCardType:{forbidCardType},UnblockingDate:{cardDate},CardFlags:{flags},CancelAreaView ",
                };
                // The card is already written at this point. If saving the record fails, the error
                // is shown and the replace checkbox keeps its state.
                var addRes = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeClearAreaSettingCardRecord", record);
                if (!addRes.Succeeded)
                {
                    await View.ShowError(addRes.Errors, "Error");
                    return;
                }
                // Unticks the replace checkbox only after full success, so the next card does not
                // replace earlier ones unless the box is ticked again. ReplaceNo is not fetched
                // again here.
                ReplaceLastOne = false;
                await View.ShowInfo(L.Text["制卡成功"].Value, "Information");
            }
            finally
            {
                _clientVar.IsMakingCard = false;
            }
        }

        [RelayCommand]
        public void Toggle()
        {
            // Flips whether the replace checkbox can be used, without changing its value.
            ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
        }

        [RelayCommand]
        public void Close()
        {
            // Closes the hosting view.
            View.Close();
        }
        #endregion
    }
}
