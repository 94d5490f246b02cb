/*
 * Drives a screen that issues a data card and records the issue on the server. Loaded checks a
 * permission, loads the system config if it is not cached, fills the employee list and fetches a
 * replacement number. MakeCard repeats the permission check and fetches a fresh replacement
 * number. It then checks that a holder is chosen where the config requires one, prepares the
 * rewriter and asks for confirmation. Next it writes the card through the reader, retrying on
 * request, and posts a record of it. The auto-report-lost checkbox (ReplaceLastOne) is passed into
 * every replacement-number request, and clientVar.IsMakingCard marks the writing phase.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using LockSDK.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard
{
    public partial class DataCardViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
    {
        private readonly HttpClient httpClient;
        private readonly SysPowerServices sysPowerServices;
        private readonly SystemConfigService systemConfigService;
        private readonly ReaderService readerService;
        private readonly CheckRewriterService checkRewriterService;
        private readonly ClientVar clientVar;

        /// <summary>
        /// Employees starts as an empty collection so bindings have an object before Loaded fills
        /// it.
        /// </summary>
        public DataCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ClientVar clientVar)
        {
            this.httpClient = httpClient;
            this.sysPowerServices = sysPowerServices;
            this.systemConfigService = systemConfigService;
            this.readerService = readerService;
            this.checkRewriterService = checkRewriterService;
            this.clientVar = clientVar;
            Employees = new();
        }

        /// <summary>
        /// 人员集合
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Employees> employees;

        /// <summary>
        /// 当前选中的人员
        /// </summary>
        [ObservableProperty]
        private Employees selectedEmployees;

        /// <summary>
        /// 备注
        /// </summary>
        [ObservableProperty]
        private string remark;

        /// <summary>
        /// 自动挂失以前的卡
        /// </summary>
        [ObservableProperty]
        private bool replaceLastOne;

        /// <summary>
        /// 自动挂失以前的卡是否可用
        /// </summary>
        [ObservableProperty]
        private bool replaceLastOneIsEnabled;

        /// <summary>
        /// 换卡编号
        /// </summary>
        [ObservableProperty]
        private int replaceNo;

        /// <summary>
        /// Cached config, loaded only by Loaded. MakeCard reads CheckSpecialCardUser from it
        /// without a null check, so Loaded must have run first.
        /// </summary>
        private SystemConfig _systemConfig;

        public override async Task Loaded(object sender, EventArgs e)
        {
            //先判断权限
            if (!await HasPower(true))
            {
                // Without the permission, the rest of the screen is never loaded.
                View.ShowNoAccessPage();
                return;
            }

            //如果为空则重新生成配置
            if (_systemConfig.IsNull())
            {
                _systemConfig = await systemConfigService.GetConfigAsync();
            }

            // If this request fails, the list keeps its old contents and no replacement number is
            // fetched.
            var employees = await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
            if (!employees.Succeeded)
            {
                await View.ShowError(employees.Errors, "Error");
                return;
            }
            // The existing collection is refilled in place rather than replaced, so controls bound
            // to Employees keep seeing the same instance.
            Employees.ClearAll().AddRange(employees.Data.ToArray());

            // The first replacement number reflects the current state of the auto-report-lost
            // checkbox.
            await GetReplaceNo(ReplaceLastOne);
        }

        private async Task<bool> HasPower(bool showError = true)
        {
            // Permission id 28 is checked. Only a succeeded result counts as allowed, and the
            // errors are shown only when showError is true.
            var allow = await sysPowerServices.GetPower(28);

            if (allow.Succeeded)
            {
                return true;
            }

            if (showError)
            {
                //显示错误
                await View.ShowError(allow.Errors, "Error");
            }
            return false;
        }

        /// <summary>
        /// 自动挂失以前的卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task ReplaceLast()
        {
            // Confirmation is asked only when the box is ticked. Declining unticks it, and the
            // number is then requested with the final state either way.
            if (ReplaceLastOne)
            {
                if (await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"], "Question") != DialogResult.Yes)
                {
                    ReplaceLastOne = false;
                }
            }
            await GetReplaceNo(ReplaceLastOne);
        }

        /// <summary>
        /// Requests the next replacement number for card type 10, the same code the saved record
        /// uses. A false return means the error is already shown and callers should stop.
        /// </summary>
        private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
        {
            //获取换卡号
            var replaceNoResult = await httpClient.PostJsonAsync<GetReplaceNoDto, byte>(
                    "/Api/KeyCardReplaceNo/GetReplaceNo",
                    new GetReplaceNoDto(10, isReplaceOld));

            if (!replaceNoResult.Succeeded)
            {
                await View.ShowError(replaceNoResult.Errors, "Error");
                return false;
            }
            //给换卡编号赋值
            ReplaceNo = replaceNoResult.Data;
            return true;
        }

        [RelayCommand]
        public async Task MakeCard()
        {
            try
            {
                //先判断权限
                if (!await HasPower(true))
                {
                    return;
                }

                // Re-fetched just before writing so the card and the record carry the number the
                // server currently gives.
                if (!await GetReplaceNo(ReplaceLastOne))
                {
                    return;
                }

                // A holder is required only when CheckSpecialCardUser is true. Otherwise the
                // record's user fields may be null.
                if ((_systemConfig.CheckSpecialCardUser == true) && SelectedEmployees == null)
                {
                    await View.ShowError(L.Text["持卡人不能为空"], "Error");
                    return;
                }

                if (!await checkRewriterService.PreparedIssue(View))
                {
                    return;
                }

                if (await View.ShowConfirm(L.Text["是否确定要制作数据卡?"], "Question") != DialogResult.Yes)
                {
                    return;
                }
                // Set only after every check and the confirmation have passed. The finally block
                // clears it on every exit from the try, including the early returns.
                clientVar.IsMakingCard = true;
                Infrastructure.Shared.Models.Result<string> result;
                // Only an Error status repeats the write, and any other status accepts the result.
                // Declining a retry leaves without saving any record.
                while (true)
                {
                    result = await readerService.LS_MakeDataCard(0, ReplaceNo);
                    if (result.Status != Infrastructure.Shared.Models.Enumerations.Status.Error)
                    {
                        break;
                    }
                    if (await View.ShowConfirm(result.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) != DialogResult.Yes)
                    {
                        return;
                    }
                }
                var cardCode = result.Data;

                // IDCode reuses the employee id, and the replacement number fits the byte the
                // server returned.
                var makeCardRecord = new MakeCardRecord()
                {
                    CardCode = cardCode,
                    CardTypeCode = 10,
                    CardType = "DATA_CARD",
                    UserID = SelectedEmployees?.EmpID,
                    UserName = SelectedEmployees?.EmpName,
                    IDCode = SelectedEmployees?.EmpID,
                    IDType = "Others",
                    Operator = clientVar.UserId,
                    ReplaceNo = (byte?)ReplaceNo,
                    Remark = Remark,
                };

                // If this save fails, the card has already been written but no record is stored.
                // Only the error is shown.
                var keyCardSaveResult = await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeDataCardRecord", makeCardRecord);

                if (!keyCardSaveResult.Succeeded)
                {
                    await View.ShowError(keyCardSaveResult.Errors, "Error");
                    return;
                }

                // Unticked after a successful card so the next card does not report earlier cards
                // lost unless the user ticks it again.
                ReplaceLastOne = false;
                await View.ShowInfo(L.Text["制卡成功"], "Information");
            }
            finally
            {
                clientVar.IsMakingCard = false;
            }

        }

        /// <summary>
        /// 切换自动挂失以前的卡是否可用
        /// </summary>
        [RelayCommand]
        public void Toggle()
        {
            // Flips only whether the checkbox can be used; the ReplaceLastOne value itself is left
            // as it is.
            ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
        }

        [RelayCommand]
        public void Close()
        {
            // Closes the view without changing any state.
            View.Close();
        }
    }
}
