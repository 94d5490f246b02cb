using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using WinWpf.Shared.Controls;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.SysManagement
{
#if LOCALONE
#else
    public partial class SystemSetViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
    {
        public SystemSetViewModel(SystemConfigService systemConfigService, SysPowerServices sysPowerServices, ClientVar clientVar, Months months, MonthWeeks monthWeeks,WeekDays weekDays)
        {
            _systemConfigService = systemConfigService;
            _sysPowerServices = sysPowerServices;
            _clientVar = clientVar;
            _month = months;
            _monthWeek = monthWeeks;
            _weekDay = weekDays;
            System_DelayTimeToEmpty = 0;
            System_GuestCardOpenExtRooms = false;
            System_CanLostGuestCard = false;
            System_AutoSwichCheckIn = false;
            System_AutoSwichCheckInTime = 0;
            System_EnableUserModifyCheckInTime = false;
            System_CanAutoOverwriteGuestCard = false;
            System_EarlyWarningLongRenting = false;
            System_EarlyWarningLongRentingDays = 0;
            System_MaxStayDay = 0;
            System_DefStayDay = 0;
            System_ReIssueAbortOld = false;
            System_DefaultGuestCardCountOneRoom = 0;
            System_IssueCardMode = 0;
            System_EnableAutoCheckOut = false;
            System_MaxStayHour = 0;
            System_DefStayHour = 0;
            System_GuestCardCanOpenDBLock = false;
            System_UseArea = false;
            System_CanCheckInNoCard = false;
            System_UseElevator = false;
            System_CanMakeMutiDoorCard = false;
            System_EnableNetLock = false;
            System_ShowReplaceNo = false;
            System_CanCuxConsumeType = false;
            System_EnableExtendLayerCard = false;
            System_SetSummerTime = false;
            SummerTimeSMonth = new ObservableCollection<SysType>();
            SummerTimeSWeek = new ObservableCollection<SysType>();
            SummerTimeSDay = new ObservableCollection<SysType>();
            SummerTimeEMonth = new ObservableCollection<SysType>();
            SummerTimeEWeek = new ObservableCollection<SysType>();
            SummerTimeEDay = new ObservableCollection<SysType>();
        }
        private readonly SystemConfigService _systemConfigService;
        private readonly SysPowerServices _sysPowerServices;
        private readonly ClientVar _clientVar;
        private readonly Months _month;
        private readonly MonthWeeks _monthWeek;
        private readonly WeekDays _weekDay;
        [ObservableProperty]
        private string? _System_CompanyName;
        [ObservableProperty]
        private string? _System_SoftWareName;
        [ObservableProperty]
        private int? _System_DelayTimeToEmpty;
        [ObservableProperty]
        private bool? _System_GuestCardOpenExtRooms;
        [ObservableProperty]
        private bool? _System_CanLostGuestCard;
        [ObservableProperty]
        private bool? _System_AutoSwichCheckIn;
        [ObservableProperty]
        private int? _System_AutoSwichCheckInTime;
        [ObservableProperty]
        private bool? _System_EnableUserModifyCheckInTime;
        [ObservableProperty]
        private bool? _System_CanAutoOverwriteGuestCard;
        [ObservableProperty]
        private bool? _System_EarlyWarningLongRenting;
        [ObservableProperty]
        private int? _System_EarlyWarningLongRentingDays;
        [ObservableProperty]
        private int? _System_MaxStayDay;
        [ObservableProperty]
        private int? _System_DefStayDay;
        [ObservableProperty]
        private bool? _System_ReIssueAbortOld;
        [ObservableProperty]
        private int? _System_DefaultGuestCardCountOneRoom;
        [ObservableProperty]
        private int? _System_IssueCardMode;
        [ObservableProperty]
        private TimeOnly? _System_DefOutTime;
        [ObservableProperty]
        private bool? _System_EnableAutoCheckOut;
        [ObservableProperty]
        private int? _System_MaxStayHour;
        [ObservableProperty]
        private int? _System_DefStayHour;
        [ObservableProperty]
        private TimeOnly? _System_IDDateSepTime;
        [ObservableProperty]
        private TimeOnly? _System_NoonNightRoomStart;
        [ObservableProperty]
        private TimeOnly? _System_NoonNightRoomEnd;
        [ObservableProperty]
        private TimeOnly? _System_NoonNighCheckOut;
        [ObservableProperty]
        private bool? _System_GuestCardCanOpenDBLock;
        [ObservableProperty]
        private bool? _System_UseArea;
        [ObservableProperty]
        private bool? _System_CanCheckInNoCard;
        [ObservableProperty]
        private bool? _System_UseElevator;
        [ObservableProperty]
        private bool? _System_CanMakeMutiDoorCard;
        [ObservableProperty]
        private bool? _System_EnableNetLock;
        [ObservableProperty]
        private bool? _System_ShowReplaceNo;
        [ObservableProperty]
        private bool? _System_CanCuxConsumeType;
        [ObservableProperty]
        private bool? _System_EnableExtendLayerCard;
        [ObservableProperty]
        private bool? _System_SetSummerTime;
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeSMonth;
        [ObservableProperty]
        private SysType _SelectedSummerTimeSMonth;
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeSWeek;
        [ObservableProperty]
        private SysType _SelectedSummerTimeSWeek;
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeSDay;
        [ObservableProperty]
        private SysType _SelectedSummerTimeSDay;
        [ObservableProperty]
        private int _SummerTimeSHour;
        private void SetSummerTimeStart(string? System_SummerTimeStart)
        {
            if (string.IsNullOrEmpty(System_SummerTimeStart))
            {
                return;
            }
            var summerTimeStartInfo = System_SummerTimeStart.Split("|");
            SummerTimeSMonth.ClearAll().AddRange(_month.Items.ToArray());
            SelectedSummerTimeSMonth = SummerTimeSMonth.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[0].ToInt(0));
            SummerTimeSWeek.ClearAll().AddRange(_monthWeek.Items.ToArray());
            SelectedSummerTimeSWeek = SummerTimeSWeek.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[1][0].ToInt());
            SummerTimeSDay.ClearAll().AddRange(_weekDay.Items.ToArray());
            SelectedSummerTimeSDay = SummerTimeSDay.FirstOrDefault(s => s.TypeCode == summerTimeStartInfo[1][1].ToInt());
            SummerTimeSHour = summerTimeStartInfo[2].ToInt(0);
        }
        private string? GetSummerTimeStart()
        {
            if (System_SetSummerTime == true && SelectedSummerTimeSMonth != null && SelectedSummerTimeSWeek != null && SelectedSummerTimeSDay != null) {
                return $"{SelectedSummerTimeSMonth.TypeCode.PadLeft(2, '0')}|{SelectedSummerTimeSWeek.TypeCode}{SelectedSummerTimeSDay.TypeCode}|{SummerTimeSHour.PadLeft(2,'0')}|01";
            }
            return null;
        }
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeEMonth;
        [ObservableProperty]
        private SysType _SelectedSummerTimeEMonth;
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeEWeek;
        [ObservableProperty]
        private SysType _SelectedSummerTimeEWeek;
        [ObservableProperty]
        private ObservableCollection<SysType> _SummerTimeEDay;
        [ObservableProperty]
        private SysType _SelectedSummerTimeEDay;
        [ObservableProperty]
        private int _SummerTimeEHour;
        private void SetSummerTimeEnd(string? System_SummerTimeEnd)
        {
            if (string.IsNullOrEmpty(System_SummerTimeEnd))
            {
                return;
            }
            var summerTimeEndInfo = System_SummerTimeEnd.Split("|");
            SummerTimeEMonth.ClearAll().AddRange(_month.Items.ToArray());
            SelectedSummerTimeEMonth = SummerTimeEMonth.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[0].ToInt(0));
            SummerTimeEWeek.ClearAll().AddRange(_monthWeek.Items.ToArray());
            SelectedSummerTimeEWeek = SummerTimeEWeek.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[1][0].ToInt());
            SummerTimeEDay.ClearAll().AddRange(_weekDay.Items.ToArray());
            SelectedSummerTimeEDay = SummerTimeEDay.FirstOrDefault(s => s.TypeCode == summerTimeEndInfo[1][1].ToInt());
            SummerTimeEHour = summerTimeEndInfo[2].ToInt(0);
        }
        private string? GetSummerTimeEnd()
        {
            if (System_SetSummerTime == true && SelectedSummerTimeEMonth != null && SelectedSummerTimeEWeek != null && SelectedSummerTimeEDay != null) {
                return $"{SelectedSummerTimeEMonth.TypeCode.PadLeft(2, '0')}|{SelectedSummerTimeEWeek.TypeCode}{SelectedSummerTimeEDay.TypeCode}|{SummerTimeEHour.PadLeft(2, '0')}|01";
            }
            return null;
        }
        [ObservableProperty]
        private bool _ENABLE_PLAN_ORDER;
        [ObservableProperty]
        private bool? _enableConsume;
        [ObservableProperty]
        private int? _readerTypeCode;
        private async Task<bool> HasPower(bool showError=true)
        {
            var res = await _sysPowerServices.GetPower(4, "");
            if (res.Succeeded)
            {
                return true;
            }
            if (showError)
            {
                await View.ShowError(res.Errors, "Error");
            }
            return false;
        }
        public override async Task Loaded(object sender, EventArgs e)
        {
            var res = await _sysPowerServices.GetPower(4, "");
            if (!res.Succeeded)
            {
                View.ShowNoAccessPage();
                await View.ShowError(res.Errors, "Error");
                return;
            }
            ENABLE_PLAN_ORDER = true;
            EnableConsume = _clientVar.EnableConsume;
            ReaderTypeCode = (int?)(_clientVar.ReaderType);
            var systemConfig = await _systemConfigService.GetConfigAsync();
            System_CompanyName = systemConfig.System_CompanyName;
            System_SoftWareName = systemConfig.System_SoftWareName;
            System_DelayTimeToEmpty = systemConfig.System_DelayTimeToEmpty;
            System_GuestCardOpenExtRooms = _clientVar.ReaderType == Infrastructure.Shared.Models.ReaderType._16Door
                                            && systemConfig.System_GuestCardOpenExtRooms == true;
            System_CanLostGuestCard = systemConfig.System_CanLostGuestCard;
            System_AutoSwichCheckIn = systemConfig.System_AutoSwichCheckIn;
            System_AutoSwichCheckInTime = systemConfig.System_AutoSwichCheckInTime;
            System_EnableUserModifyCheckInTime = systemConfig.System_EnableUserModifyCheckInTime;
            System_CanAutoOverwriteGuestCard = systemConfig.System_CanAutoOverwriteGuestCard;
            System_EarlyWarningLongRenting = systemConfig.System_EarlyWarningLongRenting;
            System_EarlyWarningLongRentingDays = systemConfig.System_EarlyWarningLongRentingDays;
            System_MaxStayDay = systemConfig.System_MaxStayDay;
            System_DefStayDay = systemConfig.System_DefStayDay;
            System_ReIssueAbortOld = systemConfig.System_ReIssueAbortOld;
            System_DefaultGuestCardCountOneRoom = systemConfig.System_DefaultGuestCardCountOneRoom;
            System_IssueCardMode = systemConfig.System_IssueCardMode;
            System_DefOutTime = systemConfig.System_DefOutTime;
            System_EnableAutoCheckOut = systemConfig.System_EnableAutoCheckOut;
            System_MaxStayHour = systemConfig.System_MaxStayHour;
            System_DefStayHour = systemConfig.System_DefStayHour;
            System_IDDateSepTime = systemConfig.System_IDDateSepTime;
            System_NoonNightRoomStart = systemConfig.System_NoonNightRoomStart;
            System_NoonNightRoomEnd = systemConfig.System_NoonNightRoomEnd;
            System_NoonNighCheckOut = systemConfig.System_NoonNighCheckOut;
            System_GuestCardCanOpenDBLock = systemConfig.System_GuestCardCanOpenDBLock;
            System_UseArea = systemConfig.System_UseArea;
            System_CanCheckInNoCard = systemConfig.System_CanCheckInNoCard;
            System_UseElevator = _clientVar.ReaderType == Infrastructure.Shared.Models.ReaderType._16Door
                                            && systemConfig.System_UseElevator == true;
            System_CanMakeMutiDoorCard = systemConfig.System_CanMakeMutiDoorCard;
            System_EnableNetLock = systemConfig.System_EnableNetLock;
            System_ShowReplaceNo = systemConfig.System_ShowReplaceNo;
            System_CanCuxConsumeType = _clientVar.EnableConsume.GetValueOrDefault()
                                       && systemConfig.System_CanCuxConsumeType.GetValueOrDefault();
            System_EnableExtendLayerCard = _clientVar.ReaderType == Infrastructure.Shared.Models.ReaderType._16Door
                                            && systemConfig.System_EnableExtendLayerCard == true;
            System_SetSummerTime = systemConfig.System_SetSummerTime;
            SetSummerTimeStart(systemConfig.System_SummerTimeStart);
            SetSummerTimeEnd(systemConfig.System_SummerTimeEnd);
        }
        [RelayCommand]
        public async Task EnableExtendLayerCard() {
            if (System_EnableExtendLayerCard == true) {
                var result = await View.ShowConfirm(L.Text["门锁可能只支持最多5层, 请与供应商确认"], L.Text["是否继续?"]);
                if (result != System.Windows.Forms.DialogResult.Yes) {
                    System_EnableExtendLayerCard = false;
                }
            }
        }
        [RelayCommand]
        public async Task SaveSetting()
        {
            if (!await this.HasPower(true))
            {
                return;
            }
            using var loading = base.View.ParentView.ShowLoading();
            var systemConfig = new SystemConfig
            {
                System_CompanyName = System_CompanyName,
                System_SoftWareName = System_SoftWareName,
                System_DelayTimeToEmpty = System_DelayTimeToEmpty,
                System_GuestCardOpenExtRooms = System_GuestCardOpenExtRooms,
                System_CanLostGuestCard = System_CanLostGuestCard,
                System_AutoSwichCheckIn = System_AutoSwichCheckIn,
                System_AutoSwichCheckInTime = System_AutoSwichCheckInTime,
                System_EnableUserModifyCheckInTime = System_EnableUserModifyCheckInTime,
                System_CanAutoOverwriteGuestCard = System_CanAutoOverwriteGuestCard,
                System_EarlyWarningLongRenting = System_EarlyWarningLongRenting,
                System_EarlyWarningLongRentingDays = System_EarlyWarningLongRentingDays,
                System_DefStayDay = System_DefStayDay,
                System_MaxStayDay = System_MaxStayDay,
                System_ReIssueAbortOld = System_ReIssueAbortOld,
                System_DefaultGuestCardCountOneRoom = System_DefaultGuestCardCountOneRoom,
                System_IssueCardMode = System_IssueCardMode,
                System_DefOutTime = System_DefOutTime,
                System_EnableAutoCheckOut = System_EnableAutoCheckOut,
                System_DefStayHour = System_DefStayHour,
                System_MaxStayHour = System_MaxStayHour,
                System_IDDateSepTime = System_IDDateSepTime,
                System_NoonNightRoomStart = System_NoonNightRoomStart,
                System_NoonNightRoomEnd = System_NoonNightRoomEnd,
                System_NoonNighCheckOut = System_NoonNighCheckOut,
                System_GuestCardCanOpenDBLock = System_GuestCardCanOpenDBLock,
                System_UseArea = System_UseArea,
                System_CanCheckInNoCard = System_CanCheckInNoCard,
                System_UseElevator = System_UseElevator,
                System_CanMakeMutiDoorCard = System_CanMakeMutiDoorCard,
                System_EnableNetLock = System_EnableNetLock,
                System_ShowReplaceNo = System_ShowReplaceNo,
                System_CanCuxConsumeType = System_CanCuxConsumeType,
                System_EnableExtendLayerCard = System_EnableExtendLayerCard,
                System_SetSummerTime = System_SetSummerTime,
                System_SummerTimeStart = GetSummerTimeStart(),
                System_SummerTimeEnd = GetSummerTimeEnd()
            };
            var res = await _systemConfigService.UpdateSystemConfigAsync(systemConfig);
            if (!res.Succeeded)
            {
                await base.View.ShowError(res.Errors, "Error");
                return;
            }
            await View.ShowInfo(L.Text["保存成功"], "Information");
            await Refresh();
        }

        [RelayCommand]
        public void Close()
        {
            View.Close();
        }
        [RelayCommand]
        public async Task Refresh()
        {
            using var loading = base.View.ShowLoading();
            await Loaded(null,EventArgs.Empty);
        }
    }
#endif
}
