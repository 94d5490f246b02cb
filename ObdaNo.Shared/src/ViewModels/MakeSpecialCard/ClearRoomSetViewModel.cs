/*
 * Issues a manage card (type code 16) for clearing rooms and records it on the server. On load it
 * checks permission 25, reads the system config once, fills the cardholder list and fetches a
 * replace number. That number depends on the auto-report-loss flag, so the server is asked again
 * whenever the flag changes and before every card. MakeCard runs the checks in order (permission,
 * replace number, cardholder, writer readiness, user confirmation) and then writes through the
 * reader in a retry loop. While it writes, the shared IsMakingCard flag is set, and the finally
 * block clears it.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Furion.UnifyResult;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard
{
    public partial class ClearRoomSetViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
    {
        /// <summary>
        /// Server calls go through PostAsync/PostJsonAsync extensions that return ResultDto
        /// objects, and each caller checks Succeeded before using Data.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly SysPowerServices _sysPowerServices;
        private readonly SystemConfigService _systemConfigService;
        private readonly ReaderService _readerService;
        private readonly CheckRewriterService _checkRewriterService;
        /// <summary>
        /// Shared client state: its IsMakingCard is raised while a card is written, and its UserId
        /// becomes the record's Operator.
        /// </summary>
        private readonly ClientVar _clientVar;

        #region 属性和变量

        //持卡人
        [ObservableProperty]
        private ObservableCollection<Employees> _employees;

        //自动挂失前一张卡片
        [ObservableProperty]
        private bool _replaceLastOne = false;

        /// <summary>
        /// Changed only by the Toggle command.
        /// </summary>
        [ObservableProperty]
        private bool _replaceLastOneIsEnabled = false;

        [ObservableProperty]
        private Employees? _selectedEmployees;

        [ObservableProperty]
        private string? _remark;

        /// <summary>
        /// Server-issued replace number, refreshed on load, on ReplaceLast and before each
        /// MakeCard, then narrowed to byte on the record.
        /// </summary>
        [ObservableProperty]
        private int _replaceNo = 0;

        /// <summary>
        /// Filled only in Loaded, so MakeCard's CheckSpecialCardUser check depends on Loaded having
        /// run first.
        /// </summary>
        private SystemConfig _systemConfig;
        #endregion

        public ClearRoomSetViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ClientVar clientVar)
        {
            _httpClient = httpClient;
            _sysPowerServices = sysPowerServices;
            _systemConfigService = systemConfigService;
            _readerService = readerService;
            _checkRewriterService = checkRewriterService;
            _clientVar = clientVar;
            // Set through the backing field so no change notification fires during construction;
            // Loaded refills this same instance.
            _employees = [];
        }

        public override async Task Loaded(object? sender, EventArgs e)
        {
            if (!await HasPower())
            {
                View.ShowNoAccessPage();
                return;
            }
            // ??= fetches the config only on the first load of this instance.
            _systemConfig ??= await _systemConfigService.GetConfigAsync();

            ResultDto<List<Employees>> employees = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
            if (!employees.Succeeded)
            {
                await View.ShowError(employees.Errors, "Error");
                return;
            }
            // The existing collection is cleared and refilled rather than replaced.
            Employees.ClearAll().AddRange([.. employees.Data]);
            // On first load the flag is false, so the initial number is fetched without
            // invalidating earlier cards.
            await GetReplaceNo(ReplaceLastOne);
        }

        /// <summary>
        /// 判断是否有权限
        /// </summary>
        /// <returns></returns>
        private async Task<bool> HasPower(bool showError = true)
        {
            // Any unsuccessful result counts as no access; showError lets callers suppress the
            // message.
            ResultDto result = await _sysPowerServices.GetPower(25);
            if (result.Succeeded)
            {
                return true;
            }
            else
            {
                if (showError)
                {
                    await View.ShowError(result.Errors, "Error");
                }
                return false;
            }
        }

        [RelayCommand]
        public async Task ReplaceLast()
        {
            //自动挂失
            if (ReplaceLastOne)
            {
                // Anything other than Yes turns the option back off, so the number fetched next
                // uses false.
                if (await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"], "Question") != System.Windows.Forms.DialogResult.Yes)
                {
                    ReplaceLastOne = false;
                }
            }
            await GetReplaceNo(ReplaceLastOne);
        }

        /// <summary>
        /// 获取替换卡号
        /// </summary>
        /// <param name="isReplaceOld"></param>
        /// <returns></returns>
        private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
        {
            // Sends card type 16 and the old-card flag; on failure ReplaceNo keeps its previous
            // value and callers stop.
            var res = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto((byte)16, isReplaceOld));
            if (!res.Succeeded)
            {
                await View.ShowError(res.Errors, "Error");
                return false;
            }
            ReplaceNo = res.Data;
            return true;
        }

        [RelayCommand]
        public async Task MakeCard()
        {
            try
            {
                if ((await HasPower()) == false)
                {
                    return;
                }

                // Fetched again right before writing so the card gets the server's current number
                // for the current flag.
                if (await GetReplaceNo(ReplaceLastOne) == false)
                {
                    return;
                }

                //判断是否必须选择制卡人
                if (_systemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
                {
                    await View.ShowError(L.Text["持卡人不能为空"], "Error");
                    return;
                }

                //判断初始化是否完成
                if (await _checkRewriterService.PreparedIssue(View) == false)
                {
                    return;
                }

                //提示一下
                if (await View.ShowConfirm(L.Text["是否确定要制作清除卡?"], "Question") != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
                // Set before the write loop; the finally block resets it on every exit, including
                // early returns and exceptions.
                _clientVar.IsMakingCard = true;
                while (true)
                {
                    // Status 0 means the write failed and Message holds the reason; otherwise Data
                    // carries the card code.
                    var makeCardRes = await _readerService.LS_MakeManageCard(ReplaceNo, 0, 0, 0);

                    if (makeCardRes.Status == 0)
                    {
                        //是否重试
                        if (await View.ShowConfirm(makeCardRes.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // A retry writes again with the same ReplaceNo without asking the
                            // server for a new one.
                            continue;
                        }
                        break;
                    }
                    string cardCode = makeCardRes.Data;

                    MakeCardRecord record = new()
                    {
                        CardCode = cardCode,
                        CardTypeCode = (byte)16,
                        CardType = "MANAGE_CARD",
                        UserID = SelectedEmployees?.EmpID,
                        UserName = SelectedEmployees?.EmpName,
                        IDCode = SelectedEmployees?.EmpID,
                        IDType = "Others",
                        Operator = _clientVar.UserId,
                        ReplaceNo = (byte)ReplaceNo,
                        Remark = Remark
                    };
                    // Reached only after the card has been written, so a failed save leaves a
                    // written card with no record.
                    var addRes = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeManageCardRecord", record);
                    if (!addRes.Succeeded)
                    {
                        await View.ShowError(addRes.Errors, "Error");
                        return;
                    }
                    // Resets the option so the next card does not again invalidate earlier cards
                    // unless the user opts in and confirms again.
                    ReplaceLastOne = false;
                    await View.ShowInfo(L.Text["制卡成功"], "Information");
                    break;
                }
            }
            finally
            {
                _clientVar.IsMakingCard = false;
            }
        }

        [RelayCommand]
        public void Toggle()
        {
            // Only flips the enabled flag; ReplaceLastOne keeps its value.
            ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
        }

        [RelayCommand]
        public void Close()
        {
            View.Close();
        }
    }
}
