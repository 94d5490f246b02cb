/*
 * Drives a screen that writes a card carrying a target date and time, with an optional
 * daylight-saving rule, through the card reader and then records it on the server. On load it
 * checks permission, fetches the configuration once, loads the employee list and a replacement
 * number, and fills the daylight-saving pickers. It also subscribes to a clock job whose ticks
 * keep the target time a set number of minutes ahead. MakeCard runs permission, holder,
 * confirmation, rewriter and replacement-number checks in order, writes the card in a retry loop
 * and posts a MakeCardRecord. Dispose removes the clock subscription.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard
{
    public partial class AdjustTimeCardViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
    {
        private readonly HttpClient _httpClient;
        private readonly SysPowerServices _sysPowerServices;
        private readonly SystemConfigService _systemConfigService;
        private readonly ReaderService _readerService;
        private readonly CheckRewriterService _checkRewriterService;
        /// <summary>
        /// Months, MonthWeeks and WeekDays supply the SysType items copied into the start and end
        /// pickers; their TypeCode values are what the stored rule strings are matched against.
        /// </summary>
        private readonly Months Months;
        private readonly MonthWeeks MonthWeeks;
        private readonly WeekDays WeekDays;
        /// <summary>
        /// Clock job whose NowAction event drives NowAction; it is subscribed in Loaded and removed
        /// in Dispose.
        /// </summary>
        private readonly CountNowTimeJob _countNowTimeJob;
        /// <summary>
        /// Shared client state; IsMakingCard is raised only for the span of a card write in
        /// MakeCard.
        /// </summary>
        private readonly ClientVar _clientVar;
        /// <summary>
        /// Fetched in Loaded and reused on later loads; MakeCard reads it with a null check because
        /// it stays null until then.
        /// </summary>
        private SystemConfig? _systemConfig;

        public AdjustTimeCardViewModel(HttpClient httpClient
            , SysPowerServices sysPowerServices
            , SystemConfigService systemConfigService
            , ReaderService readerService
            , CheckRewriterService checkRewriterService
            , Months months
            , MonthWeeks monthWeeks
            , WeekDays weekDays
            , CountNowTimeJob countNowTimeJob
            , ClientVar clientVar)
        {
            _httpClient = httpClient;
            _sysPowerServices = sysPowerServices;
            _systemConfigService = systemConfigService;
            _readerService = readerService;
            _checkRewriterService = checkRewriterService;
            Months = months;
            MonthWeeks = monthWeeks;
            WeekDays = weekDays;
            _countNowTimeJob = countNowTimeJob;
            _clientVar = clientVar;
            // Start values match what NowAction computes with the default five-minute lead, so the
            // card time is sensible before the first clock tick. The collections are created empty
            // here because later code only clears and refills them and never replaces them.
            NowDateTime = DateTime.Now;
            IsUpMinutes = true;
            UpMinutes = 5;
            CardDate = DateTime.Now.AddMinutes(5d).Date;
            CardTime = DateTime.Now.AddMinutes(5d).Time();
            SetSummerTimeVisibility = Visibility.Collapsed;
            SummerTimeSMonth = [];
            SummerTimeSWeek = [];
            SummerTimeSDay = [];
            SummerTimeEMonth = [];
            SummerTimeEWeek = [];
            SummerTimeEDay = [];
            Employees = [];
        }

        [ObservableProperty]
        private DateTime nowDateTime;

        /// <summary>
        /// Runs on each clock tick. With IsUpMinutes on, the card date and time follow now plus
        /// UpMinutes, so a manual entry is overwritten; with it off, only NowDateTime moves.
        /// Example: UpMinutes 5 at 23:57 gives the next day's date and 00:02, because the date is
        /// taken after the minutes are added.
        /// </summary>
        private void NowAction(DateTime now)
        {
            NowDateTime = now;
            if (IsUpMinutes)
            {
                CardDate = now.AddMinutes(UpMinutes).Date;
                CardTime = now.AddMinutes(UpMinutes).Time();
            } 
        }

        [ObservableProperty]
        private bool isUpMinutes;

        [ObservableProperty]
        private int upMinutes;

        [ObservableProperty]
        private DateTime cardDate;

        [ObservableProperty]
        private TimeOnly cardTime;

        /// <summary>
        /// Combined target moment that goes to the reader and is stored as CheckOutDate.
        /// </summary>
        public DateTime CardDateTime => CardDate.Add(CardTime);

        [ObservableProperty]
        private bool setSummerTime;

        [ObservableProperty]
        private Visibility setSummerTimeVisibility;
        /// <summary>
        /// Keeps the daylight-saving panel visibility in step with the checkbox; the current
        /// property is read instead of the passed values.
        /// </summary>
        partial void OnSetSummerTimeChanged(bool oldValue, bool newValue)
        {
            if (SetSummerTime)
                SetSummerTimeVisibility = Visibility.Visible;
            else
                SetSummerTimeVisibility = Visibility.Collapsed;
        }

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeSMonth;
        [ObservableProperty]
        private SysType? selectedSummerTimeSMonth;

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeSWeek;
        [ObservableProperty]
        private SysType? selectedSummerTimeSWeek;

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeSDay;
        [ObservableProperty]
        private SysType? selectedSummerTimeSDay;

        [ObservableProperty]
        private int summerTimeSHour;

        /// <summary>
        /// Parses a rule of the form month|weekday-pair|hour. The first part is matched to a month
        /// TypeCode, and the first and second characters of the middle part are matched to the week
        /// and day TypeCodes. The third part becomes the hour. The string needs at least three
        /// parts and a middle part of two characters. Null or empty leaves the lists untouched, and
        /// a selection stays null when no TypeCode matches. A fourth part, such as the "|01"
        /// MakeCard appends, is ignored.
        /// </summary>
        private void SetSummerTimeStart(string? System_SummerTimeStart)
        {
            if (string.IsNullOrEmpty(System_SummerTimeStart)) return;
            var summerTimeStartInfo = System_SummerTimeStart.Split("|");
            SummerTimeSMonth.ClearAll().AddRange(Months.Items.ToArray());
            SelectedSummerTimeSMonth = SummerTimeSMonth.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[0].ToInt());

            SummerTimeSWeek.ClearAll().AddRange(MonthWeeks.Items.ToArray());
            SelectedSummerTimeSWeek = SummerTimeSWeek.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[1][0].ToInt());

            SummerTimeSDay.ClearAll().AddRange(WeekDays.Items.ToArray());
            SelectedSummerTimeSDay = SummerTimeSDay.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[1][1].ToInt());

            SummerTimeSHour = summerTimeStartInfo[2].ToInt();
        }

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeEMonth;
        [ObservableProperty]
        private SysType? selectedSummerTimeEMonth;

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeEWeek;
        [ObservableProperty]
        private SysType? selectedSummerTimeEWeek;

        [ObservableProperty]
        private ObservableCollection<SysType> summerTimeEDay;
        [ObservableProperty]
        private SysType? selectedSummerTimeEDay;

        [ObservableProperty]
        private int summerTimeEHour;

        /// <summary>
        /// Same parsing as SetSummerTimeStart, applied to the end rule and the end pickers.
        /// </summary>
        private void SetSummerTimeEnd(string? System_SummerTimeEnd)
        {
            if (string.IsNullOrEmpty(System_SummerTimeEnd)) return;
            var summerTimeEndInfo = System_SummerTimeEnd.Split("|");
            SummerTimeEMonth.ClearAll().AddRange(Months.Items.ToArray());
            SelectedSummerTimeEMonth = SummerTimeEMonth.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[0].ToInt());

            SummerTimeEWeek.ClearAll().AddRange(MonthWeeks.Items.ToArray());
            SelectedSummerTimeEWeek = SummerTimeEWeek.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[1][0].ToInt());

            SummerTimeEDay.ClearAll().AddRange(WeekDays.Items.ToArray());
            SelectedSummerTimeEDay = SummerTimeEDay.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[1][1].ToInt());

            SummerTimeEHour = summerTimeEndInfo[2].ToInt();
        }

        [ObservableProperty]
        private ObservableCollection<Employees> employees;
        [ObservableProperty]
        private Employees? selectedEmployees;


        [ObservableProperty]
        private string? remark;

        [ObservableProperty]
        private bool replaceLastOne;

        [ObservableProperty]
        private bool replaceLastOneIsEnabled;

        /// <summary>
        /// Replacement number from the server; it is refreshed before each card write and stored as
        /// a byte in the record.
        /// </summary>
        [ObservableProperty]
        private int replaceNo;

        /// <summary>
        /// Asks the power service for permission 27. On refusal it shows the returned errors unless
        /// showError is false, and reports false.
        /// </summary>
        private async Task<bool> HasPower(bool showError = true)
        {
            var powerResult = await _sysPowerServices.GetPower(27);
            if (powerResult.Succeeded) return true;
            if (showError) await View.ShowError(powerResult.Errors!, "Error");
            return false;
        }

        public override async Task Loaded(object sender, EventArgs e)
        {
            if (!await HasPower())
            {
                View.ShowNoAccessPage();
                return;
            }
            // ??= keeps the first configuration for the life of this view model, so configuration
            // changes are not picked up on later loads.
            _systemConfig ??= await _systemConfigService.GetConfigAsync();

            // A failed employee fetch stops Loaded here, so the replacement number, the pickers
            // and the clock subscription are not set up.
            var employeesResult = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
            if (!employeesResult.Succeeded)
            {
                await View.ShowError(employeesResult.Errors!, "Error");
                return;
            }
            // The existing collection is refilled rather than replaced, so bindings to Employees
            // keep working.
            Employees.ClearAll().AddRange(employeesResult.Data!.ToArray());

            await GetReplaceNo(ReplaceLastOne);

            // The stored daylight-saving rule fills the pickers only when the configuration turns
            // the feature on. Otherwise the lists are filled with nothing selected.
            if (_systemConfig.System_SetSummerTime == true)
            {
                // SetSummerTime is set before parsing so the panel becomes visible through
                // OnSetSummerTimeChanged.
                SetSummerTime = true;
                SetSummerTimeStart(_systemConfig.System_SummerTimeStart);
                SetSummerTimeEnd(_systemConfig.System_SummerTimeEnd);
            }
            else
            {
                // Pickers are still filled so the user can choose a rule, but nothing is selected;
                // MakeCard rejects a checked box left without choices.
                SummerTimeSMonth.ClearAll().AddRange(Months.Items.ToArray());
                SummerTimeSWeek.ClearAll().AddRange(MonthWeeks.Items.ToArray());
                SummerTimeSDay.ClearAll().AddRange(WeekDays.Items.ToArray());
                SummerTimeEMonth.ClearAll().AddRange(Months.Items.ToArray());
                SummerTimeEWeek.ClearAll().AddRange(MonthWeeks.Items.ToArray());
                SummerTimeEDay.ClearAll().AddRange(WeekDays.Items.ToArray());
            }

            // Removing before adding keeps a single handler when Loaded runs more than once on the
            // same instance.
            _countNowTimeJob.NowAction -= NowAction;
            _countNowTimeJob.NowAction += NowAction;

        }

        public override void Dispose()
        {
            // Without this the clock job keeps a reference to this instance and keeps updating its
            // properties.
            _countNowTimeJob.NowAction -= NowAction;
            base.Dispose();
        }

        [RelayCommand]
        public async Task ReplaceLast()
        {
            // The confirmation is shown only when the box is checked, because && skips it
            // otherwise. Any answer other than Yes clears the box. In both cases the replacement
            // number is fetched again for the final state.
            if (ReplaceLastOne && await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"])
                != DialogResult.Yes)
            {
                ReplaceLastOne = false;
            }
            await GetReplaceNo(ReplaceLastOne);
        }

        /// <summary>
        /// Requests the replacement number for card type 9, the same code stored as CardTypeCode in
        /// MakeCard, and passes isReplaceOld through. On failure the errors are shown and ReplaceNo
        /// keeps its previous value.
        /// </summary>
        private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
        {
            var reReplaceNoResult = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo"
                , new GetReplaceNoDto(cardType: 9, isReplaceOld: isReplaceOld, roomName: null));

            if (!reReplaceNoResult.Succeeded)
            {
                await View.ShowError(reReplaceNoResult.Errors!, "Error");
                return false;
            }
            ReplaceNo = reReplaceNoResult.Data;
            return true;
        }

        [RelayCommand]
        public async Task MakeCard()
        {
            // Checks run in order, and each one can stop the command: permission, a holder when
            // the configuration requires one, user confirmation, rewriter preparation, then a
            // fresh replacement number. Because of short-circuiting, later steps never run after
            // an earlier refusal.
            if (!await HasPower()) return;
            if (_systemConfig?.CheckSpecialCardUser == true && SelectedEmployees == null)
            {
                await View.ShowError(L.Text["持卡人不能为空"], "Error");
                return;
            }
            if (await View.ShowConfirm(L.Text["是否确定要制作校时卡?"]) == DialogResult.Yes
                && await _checkRewriterService.PreparedIssue(View)
                && await GetReplaceNo(ReplaceLastOne))
            {
                try
                {
                    // Set inside try so the finally clears it on every exit, including the early
                    // returns for missing daylight-saving picks and any exception.
                    _clientVar.IsMakingCard = true;
                    // With daylight saving off, the card gets status 0 and two empty sections.
                    byte summerTimeStatus = 0;
                    string summerTimeSection1 = string.Empty;
                    string summerTimeSection2 = string.Empty;
                    if (SetSummerTime)
                    {
                        if (SelectedSummerTimeSMonth == null || SelectedSummerTimeSWeek == null || SelectedSummerTimeSDay == null)
                        {
                            await View.ShowError(L.Text["请选择开始时间"], "Error");
                            return;
                        }
                        if (SelectedSummerTimeEMonth == null || SelectedSummerTimeEWeek == null || SelectedSummerTimeEDay == null)
                        {
                            await View.ShowError(L.Text["请选择结束时间"], "Error");
                            return;
                        }
                        //夏令时
                        summerTimeStatus = 1;
                        // Builds the layout SetSummerTimeStart parses, plus a trailing "|01".
                        // Month TypeCode 3, week 5, day 2 and hour 2 give "03|52|02|01", with
                        // month and hour padded to two digits.
                        summerTimeSection1 = $"{SelectedSummerTimeSMonth.TypeCode.PadLeft(2, '0')}|{SelectedSummerTimeSWeek.TypeCode}{SelectedSummerTimeSDay.TypeCode}|{SummerTimeSHour.PadLeft(2, '0')}|01";
                        summerTimeSection2 = $"{SelectedSummerTimeEMonth.TypeCode.PadLeft(2, '0')}|{SelectedSummerTimeEWeek.TypeCode}{SelectedSummerTimeEDay.TypeCode}|{SummerTimeEHour.PadLeft(2, '0')}|01";
                    }
                    // Only a reader failure loops, and the user decides each retry; any answer but
                    // Yes leaves the loop. A failed server record shows its errors and leaves
                    // without writing the card again.
                    while (true)
                    {   
                        var reMakeCardResultResult = await _readerService.LS_MakeTimeCardEx1(CardDateTime, ReplaceNo, summerTimeSection1, summerTimeSection2, summerTimeStatus);
                        if (reMakeCardResultResult.Status != WpfResultStatus.Success)
                        {
                            if (await View.ShowConfirm(reMakeCardResultResult.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) != DialogResult.Yes)
                                break;
                            continue;
                        }
                        var cardCode = reMakeCardResultResult.Data;
                        // The record stores the current time as CheckInDate, the target as
                        // CheckOutDate, and the daylight-saving status and both sections in
                        // TimeSection1 to TimeSection3. Holder fields are null when no employee is
                        // chosen.
                        var entity = new MakeCardRecord
                        {
                            CardCode = cardCode,
                            CardTypeCode = 9,
                            CardType = "TIME_CARD",
                            UserID = SelectedEmployees?.EmpID,
                            UserName = SelectedEmployees?.EmpName,
                            IDCode = SelectedEmployees?.EmpID,
                            IDType = "Others",
                            Operator = _clientVar.UserId,
                            ReplaceNo = (byte)ReplaceNo,
                            CheckInDate = NowDateTime,
                            CheckOutDate = CardDateTime,
                            TimeSection1 = summerTimeStatus.ToString(),
                            TimeSection2 = summerTimeSection1,
                            TimeSection3 = summerTimeSection2,
                            Remark = Remark
                        };
                        var makeCardResult = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeAdustTimeCardRecord", entity);
                        if (!makeCardResult.Succeeded)
                        {
                            await View.ShowError(makeCardResult.Errors!, "Error");
                            break;
                        }
                        // Clearing the flag after success means the next card gets a plain
                        // replacement number unless the user checks the box again.
                        ReplaceLastOne = false;
                        await View.ShowInfo(L.Text["制卡成功"]);
                        break;
                    }
                }
                finally
                {
                    _clientVar.IsMakingCard = false;
                }
            }
        }

        /// <summary>
        /// Flips only whether the replace-previous option can be changed; ReplaceLastOne itself
        /// keeps its value.
        /// </summary>
        [RelayCommand]
        public void Toggle() => ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;

        [RelayCommand]
        public void Close() => View.Close();

    }
}
