/*
 * Drives a card detail panel. Each time the current card held on clientVar changes, OnCardChange
 * picks the visible action buttons from the card type code and reader type, then fills the detail
 * fields from the raw card info, server lookups and cached lookup lists. Loaded must run first: it
 * loads SystemConfig, the area, building and consume-type lists and the permission flags, does the
 * first refresh, and then subscribes to two SignalR hub messages. The commands open dialogs taken
 * from the Ioc container, or run the card return sequence against the reader and the server. The
 * static Instance points at the loaded view model between Loaded and Closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using Microsoft.AspNetCore.SignalR.Client;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.MakeSpecialCard;
using ObdaNo.Shared.ViewModels.QueryReport;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.Views.HandSims;
using ObdaNo.Shared.Views.LockInfos;
using ObdaNo.Shared.Views.QueryReport;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.SysManagement;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.MakeSpecialCard;
using WinWpf.Shared.Views.Base;
using Application.Contracts.Dtos;
using static LockSDK.Service.LockSdkDllService;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains.CardInfoMonitors
{
    public partial class CardInfoMonitorViewModel : UserControlViewModelBase
    {
        /// <summary>
        /// These are indent prefixes for nested lines in the detail text.
        /// </summary>
        public const string Space2 = "  ";
        /// <summary>
        /// Space4 is used one level below a Space2 subheading. Examples are the start~end range
        /// under a time-slot label, and the month, week, day and hour lines under a summer-time
        /// start or end label. The prefixes are added to the text itself, so the indentation only
        /// lines up when the view shows CardInfo in a font where spaces keep their width.
        /// </summary>
        public const string Space4 = "    ";
        public const string Space6 = "      ";
        public const string Space8 = "        ";

        /// <summary>
        /// These are services and lookup tables injected by the constructor. cardTypes,
        /// forbidCardTypes, months, monthWeeks and weekDays each expose an Items list of TypeCode
        /// and TypeName pairs. ShowCardInfo and ReadLockSettingCardInfo search these lists to turn
        /// numeric codes read from the card into display names. cardTypes and forbidCardTypes are
        /// separate lists, so the same code can map to different names in each.
        /// </summary>
        private readonly SystemConfigService systemConfigService;
        private readonly SysPowerServices sysPowerServices;
        /// <summary>
        /// Every server call in this class goes through httpClient's PostAsync or PostJsonAsync and
        /// gets back a result with Succeeded, Errors and Data. Each call site checks Succeeded
        /// before it reads Data. The paths are relative, so the client must already carry a base
        /// address.
        /// </summary>
        private readonly HttpClient httpClient;
        /// <summary>
        /// clientVar is the state shared with the rest of the client: the current card code, type
        /// code, raw card info, reader type, hand-held connection flag, consumption switch and
        /// IsMakingCard. This view model only reads most of it. It writes just CurrCardState, in
        /// ShowCardInfo, ShowCardNotFound and ShowEmptyGuestCardInfo, and IsMakingCard, in
        /// ReturnCard.
        /// </summary>
        private readonly ClientVar clientVar;
        private readonly CardType cardTypes;
        private readonly ForbidCardTypes forbidCardTypes;
        /// <summary>
        /// readerService is called three ways. ShowCardInfo reads the card ROM for authorization
        /// cards. ReadParaSettingCardInfo reads parameter settings again for type 23. ReturnCard
        /// cancels a card. IsNewEncryptMode decides whether the encryption line is "1" or "0".
        /// </summary>
        private readonly ReaderService readerService;
        /// <summary>
        /// This service is used only by ReturnCard, through PreparedIssue, before the reader is
        /// asked to cancel the card.
        /// </summary>
        private readonly CheckRewriterService checkRewriterService;
        private readonly Months months;
        private readonly MonthWeeks monthWeeks;
        private readonly WeekDays weekDays;
        private readonly HubClient hubClient;
        /// <summary>
        /// Short notices, such as no card found or a finished return, go to this snackbar queue.
        /// Server and reader failures are shown instead in dialogs on View or as red text in
        /// CardInfo.
        /// </summary>
        private readonly ISnackbarMessageQueue snackbarMessageQueue;

        /// <summary>
        /// The constructor only stores the dependencies and creates the three lookup lists empty.
        /// No data is loaded here. The lists have to exist before Loaded, because the Get* methods
        /// refill them in place and ShowCardInfo searches them. An empty list therefore gives the
        /// undefined label for every code rather than a null reference.
        /// </summary>
        public CardInfoMonitorViewModel
            (
            SystemConfigService systemConfigService,
            SysPowerServices sysPowerServices,
            HttpClient httpClient,
            ClientVar clientVar,
            CardType cardTypes,
            ForbidCardTypes forbidCardTypes,
            ReaderService readerService,
            CheckRewriterService checkRewriterService,
            Months months,
            MonthWeeks monthWeeks,
            WeekDays weekDays,
            HubClient hubClient,
            ISnackbarMessageQueue snackbarMessageQueue
            )
        {
            this.systemConfigService = systemConfigService;
            this.sysPowerServices = sysPowerServices;
            this.httpClient = httpClient;
            this.clientVar = clientVar;
            this.cardTypes = cardTypes;
            this.forbidCardTypes = forbidCardTypes;
            this.readerService = readerService;
            this.checkRewriterService = checkRewriterService;
            this.months = months;
            this.monthWeeks = monthWeeks;
            this.weekDays = weekDays;
            this.hubClient = hubClient;
            this.snackbarMessageQueue = snackbarMessageQueue;
            AreaInfos = new List<AreaInfo>();
            Buildings = new List<Building>();
            CardConsumeTypes = new List<CardConsumeType>();
        }

        /// <summary>
        /// This static handle points at the view model that is currently loaded. It is null before
        /// the first Loaded and after any Closed. If two instances are loaded, the one loaded last
        /// wins, and closing either of them clears the handle.
        /// </summary>
        public static CardInfoMonitorViewModel Instance { get; private set; }

        /// <summary>
        /// Each [ObservableProperty] field becomes a bindable property with the same name and an
        /// upper-case first letter. The Foreground strings are colour names for the view. The
        /// On*Changed hooks at the end of the class keep each gray or black foreground in step with
        /// its value, so code that sets a value does not have to set the colour too.
        /// </summary>
        [ObservableProperty]
        private string cardTypeForeground = "DarkGray";

        [ObservableProperty]
        private string cardType = "N/A";

        [ObservableProperty]
        private string cardCodeForeground = "DarkGray";

        [ObservableProperty]
        private string? cardCode = "N/A";

        /// <summary>
        /// This holds "1" or "0" from readerService.IsNewEncryptMode for the current card info. It
        /// is cleared to empty whenever CardCode becomes "N/A". ShowCardInfo appends it as the last
        /// line of the detail text for every type except 0, and ShowEmptyGuestCardInfo appends it
        /// after the empty-card label.
        /// </summary>
        [ObservableProperty]
        private string cardEncryptMode = "1";

        [ObservableProperty]
        private string userNameForeground = "DarkGray";

        [ObservableProperty]
        private string? userName = "N/A";

        [ObservableProperty]
        private string roomNameForeground = "DarkGray";

        [ObservableProperty]
        private string? roomName = "N/A";

        /// <summary>
        /// CardInfo is the multi-line detail text. It starts as "Loading" in red until the first
        /// refresh. After that it holds one of three things: a server error in red, a status
        /// message from one of the Show* methods, or the text built by ShowCardInfo in black. Each
        /// writer sets its own colour.
        /// </summary>
        [ObservableProperty]
        private string cardInfoForeground = "Red";

        [ObservableProperty]
        private string? cardInfo = "Loading";

        /// <summary>
        /// This reruns the whole refresh and then queues a success notice. OnCardChange reports
        /// server and card problems by writing CardInfo rather than by throwing. So the notice is
        /// queued whenever the refresh returns, including when an error text is left in the panel.
        /// </summary>
        [RelayCommand]
        public async Task RefreshCardInfo()
        {
            await OnCardChange();

            snackbarMessageQueue.Enqueue(L.Text["刷新详细信息成功"], true);
        }

        /// <summary>
        /// 当前卡显示状态
        /// 1.卡片信息显示中
        /// 2.未发现卡片
        /// 3.手持机连接中
        /// 4.读卡器未连接
        /// 其他.未知
        /// </summary>
        public int CardInfoDisplayStatus { get; set; }

        /// <summary>
        /// 系统设置
        /// </summary>
        public SystemConfig SystemConfig { get; set; }

        /// <summary>
        /// These lookup lists are filled by GetAreaInfos, GetBuildings and GetConsumeTypes. Areas
        /// are matched by the integer value of AreaCode, buildings by exact BuildingCode text, and
        /// consume types by TypeCode. A code with no match shows the undefined label, or for
        /// consume types the bare code.
        /// </summary>
        public List<AreaInfo> AreaInfos { get; set; }

        public List<Building> Buildings { get; set; }

        public List<CardConsumeType> CardConsumeTypes { get; set; }

        /// <summary>
        /// This asks sysPowerServices whether the current user may use a function and turns the
        /// answer into a bool. With showError true, a denial shows the service's error text in a
        /// dialog before it returns false. With false, it only returns false. Loaded calls it with
        /// false once per guarded button.
        /// </summary>
        private async Task<bool> HasPower(bool showError = true, int? funcID = null)
        {
            var result = await sysPowerServices.GetPower(funcID ?? 65, "");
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

        /// <summary>
        /// The order matters. SystemConfig and the lookup lists must be in place before
        /// OnCardChange, because ShowCardInfo reads SystemConfig flags and maps codes through the
        /// lists. Each Get* method shows its own error dialog when it fails and leaves its list as
        /// it was, so loading goes on with whatever lists did load.
        /// </summary>
        public async override Task Loaded(object sender, EventArgs e)
        {
            // Instance is set before the awaits so that outside callers can reach this view model
            // while loading. Closed clears it again.
            Instance = this;

            SystemConfig = await systemConfigService.GetConfigAsync();

            await GetAreaInfos();
            await GetBuildings();
            await GetConsumeTypes();

            // Each permission is queried without an error dialog, so a missing permission only
            // disables its button. Function 65 is the default when no ID is given.
            ViewLockInfoIsEnabled = await HasPower(false, SysFunctionsConsts.查看锁体信息);
            ViewOpenLockDataIsEnabled = await HasPower(false, SysFunctionsConsts.查看开门记录);
            ViewBillInfoIsEnabled = await HasPower(false, SysFunctionsConsts.客单查看);
            ChangeRoomIsEnabled = await HasPower(false, SysFunctionsConsts.更换客房);
            ChangeValidTimeIsEnabled = await HasPower(false, SysFunctionsConsts.更改有效期);
            // Special-card validity changes share the permission for guest validity changes, and
            // batch return shares the permission for single return.
            SpecialCardChangeValidTimeIsEnabled = ChangeValidTimeIsEnabled;
            DownloadRoomInfoIsEnabled = await HasPower(false, SysFunctionsConsts.下载房间信息到手持机);
            // The hand-held setting is enabled only for the user ID "Admin", compared without
            // regard to case. A null UserId disables it.
            HandSimSettingIsEnabled = clientVar.UserId?.Equals("Admin", StringComparison.OrdinalIgnoreCase) == true ? true : false;
            ReturnCardIsEnabled = await HasPower(false, SysFunctionsConsts.退房_回收卡片);
            BatchReturnGuestCardIsEnabled = ReturnCardIsEnabled;

            // The first refresh runs before the hub handlers are registered. A change notice that
            // arrives during loading is therefore missed rather than handled against half-loaded
            // lists.
            await OnCardChange();

            RegisterHubHandler();
        }

        /// <summary>
        /// This clears the static Instance and then hands over to the base class. The hub handlers
        /// stay attached to the connection. RegisterHubHandler removes them by name before it adds
        /// them again on the next Loaded.
        /// </summary>
        public override Task Closed(object sender, EventArgs e)
        {
            Instance = null;
            return base.Closed(sender, e);
        }

        /// <summary>
        /// The hub message names are the C# method names, taken with nameof. Renaming
        /// OnDbCardInfoChanged or OnEntityChanged therefore changes the names the server must send.
        /// </summary>
        private void RegisterHubHandler()
        {
            // Each handler is removed before it is added again, so repeated loads do not stack
            // duplicate handlers on the shared connection. If there is no connection, nothing is
            // registered.
            hubClient.Connection?.Remove(nameof(OnDbCardInfoChanged));
            hubClient.Connection?.On<CardStateLog>(nameof(OnDbCardInfoChanged), OnDbCardInfoChanged);

            hubClient.Connection?.Remove(nameof(OnEntityChanged));
            hubClient.Connection?.On<string>(nameof(OnEntityChanged), OnEntityChanged);
        }

        /// <summary>
        /// 当数据库中卡片信息改变时更新显示
        /// </summary>
        public async Task OnDbCardInfoChanged(CardStateLog cardStateLog)
        {
            // Only notices for the card currently on the encoder trigger a refresh. Changes to
            // other cards are ignored.
            if (clientVar.CurrCardCode == cardStateLog.CardCode)
            {
                await OnCardChange();
            }
        }

        /// <summary>
        /// 当后台数据有修改后响应
        /// </summary>
        private async Task OnEntityChanged(string entityName)
        {
            // entityName is compared with the type names of the three lookup entities. Any other
            // name, including null, goes to default and does nothing, so changes to other entities
            // never reload a list here.
            switch (entityName)
            {
                case nameof(AreaInfo):
                    // The lookup reload is run on the UI dispatcher. The outer await waits for
                    // dispatch, and the inner one waits for the reload to finish.
                    await await View.Dispatcher.InvokeAsync(GetAreaInfos);
                    break;
                case nameof(Building):
                    await await View.Dispatcher.InvokeAsync(GetBuildings);
                    break;
                case nameof(CardConsumeType):
                    await await View.Dispatcher.InvokeAsync(GetConsumeTypes);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This posts to the ReadAll endpoint with no body. Loaded calls it once. OnEntityChanged
        /// calls it again on the dispatcher whenever the server reports an AreaInfo change, so area
        /// names in the detail text follow server edits from the next refresh onward.
        /// </summary>
        private async Task GetAreaInfos()
        {
            var result = await httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            // The lists are refilled in place rather than replaced, so anything holding a
            // reference sees the new contents. A failed read keeps the old contents.
            AreaInfos.ClearAll().AddRangeX(result.Data);
        }

        /// <summary>
        /// Same flow as GetAreaInfos, for buildings. ShowCardInfo compares BuildingCode as exact
        /// text, so a stored code "001" does not match a card code "1".
        /// </summary>
        public async Task GetBuildings()
        {
            var result = await httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            Buildings.ClearAll().AddRangeX(result.Data);
        }

        /// <summary>
        /// This uses the ReadAllEnable endpoint rather than ReadAll, so the list holds only what
        /// that endpoint returns. Consume order lines whose TypeCode has no entry here show the
        /// bare numeric code instead of a name.
        /// </summary>
        public async Task GetConsumeTypes()
        {
            var result = await httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllEnable");
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            CardConsumeTypes.ClearAll().AddRangeX(result.Data);
        }

        /// <summary>
        /// This handler is exposed as a property so the view can attach it. On every preview mouse
        /// press it passes the sender to MainViewModel.HighlightBorder, cast with as. A sender that
        /// is not a Border arrives as null.
        /// </summary>
        public MouseButtonEventHandler CardInfoMonitorViewBorder_OnPreviewMouseDown => (sender, _) =>
        {
            MainViewModel.HighlightBorder(sender as Border);
        };

        /// <summary>
        /// Each action button has a Visibility field and, for most buttons, an IsEnabled field. The
        /// Show* and HideAllButtons methods set Visibility from the card type. Loaded sets
        /// IsEnabled once from the user's permissions. Buttons start hidden and enabled until those
        /// methods run.
        /// </summary>
        [ObservableProperty]
        private Visibility viewLockInfoVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool viewLockInfoIsEnabled = true;

        /// <summary>
        /// The lock information dialog is taken fresh from the Ioc container on each call and shown
        /// with View.ParentView as its parent. This method hands it no card data; anything it
        /// displays it reads for itself.
        /// </summary>
        [RelayCommand]
        private async Task ViewLockInfo()
        {
            // When a hand-held unit is connected, the dialog reads from it instead of the data
            // card. The user is told this, and the dialog still opens.
            if (clientVar?.CurrCardTypeCode == 10
                && clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
            {
                if (clientVar.HandSimConnected == true) // 读取门锁号
                {
                    await View.ShowInfo(L.Text["当前手持机已经连接，系统将默认读取手持机的数据，而非数据卡的数据！如果要读卡片的数据，请断开手持机的连接"], "Information");
                }
            }

            var lockInfo = Ioc.Default.GetRequiredService<LockInfoView>();
            lockInfo.ShowDialog(View.ParentView, false, 1024, null, null, null, 768, null, true);
        }

        [ObservableProperty]
        private Visibility viewOpenLockDataVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool viewOpenLockDataIsEnabled = true;

        /// <summary>
        /// 查看卡的开锁记录
        /// </summary>
        [RelayCommand]
        private async Task ViewOpenLockData()
        {
            if (clientVar?.CurrCardTypeCode == 10
                && clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
            {
                if (clientVar.HandSimConnected == true) // 读取门锁号
                {
                    await View.ShowInfo(L.Text["当前手持机已经连接，系统将默认读取手持机的数据，而非数据卡的数据！如果要读卡片的数据，请断开手持机的连接"], "Information");
                }
            }

            // TitleVisibility is set on the record view model before ShowDialog, so the title is
            // already visible when the dialog first appears.
            var openLockRecord = Ioc.Default.GetRequiredService<OpenLockRecordView>();
            var viewModel = openLockRecord.ViewModel.AS<OpenLockRecordViewModel>();
            viewModel.TitleVisibility = Visibility.Visible;
            openLockRecord.ShowDialog(View.ParentView, false, 1024, null, null, 768, null, null, true);
        }

        [ObservableProperty]
        private Visibility viewBillInfoVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool viewBillInfoIsEnabled = true;

        /// <summary> 
        /// 查看账单信息
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private async Task ViewBillInfo()
        {
            if (clientVar.CurrCardCode.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["未发现卡片"], true);
                return;
            }

            // The bill, room and validity actions all need the bill number that made this card.
            // Without one, they stop with a notice and open no dialog.
            var result = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + clientVar.CurrCardCode);
            // A failed lookup writes the server errors into the detail panel in red instead of
            // opening a dialog. The text stays there until the next refresh of the card replaces
            // it.
            if (!result.Succeeded)
            {
                CardInfo = result.Errors;
                CardInfoForeground = "Red";
                return;
            }

            if (result.Data == null || result.Data.BillNo.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["找不到制作当前卡的入住单号，不能执行此操作"], true);
                return;
            }

            // BillNo is set on the dialog's view model before it is shown, so the dialog opens on
            // the bill that made this card. Unlike ChangeRoom and ChangeValidTime, no DefaultRoom
            // or BillOperate is set here.
            var checkInInfo = Ioc.Default.GetRequiredService<CheckInInfoView>();
            checkInInfo.ViewModel.AS<CheckInInfoViewModel>().BillNo = result.Data.BillNo;
            checkInInfo.ShowDialog(View.ParentView);
        }

        [ObservableProperty]
        private Visibility changeRoomVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool changeRoomIsEnabled = true;

        /// <summary>
        /// 更换房间
        /// </summary>
        [RelayCommand]
        private async Task ChangeRoom()
        {
            if (clientVar.CurrCardCode.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["未发现卡片"], true);
                return;
            }

            var result = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + clientVar.CurrCardCode);
            if (!result.Succeeded)
            {
                CardInfo = result.Errors;
                CardInfoForeground = "Red";
                return;
            }

            if (result.Data == null || result.Data.BillNo.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["找不到制作当前卡的入住单号，不能执行此操作"], true);
                return;
            }

            // This is the same CheckInInfoView as ViewBillInfo. The BillOperate value is what sets
            // the room-change action apart, and the card's current room from the server record is
            // passed as DefaultRoom.
            var checkInInfoView = Ioc.Default.GetRequiredService<CheckInInfoView>();
            var viewModel = checkInInfoView.ViewModel.AS<CheckInInfoViewModel>();
            viewModel.BillNo = result.Data.BillNo;
            viewModel.DefaultRoom = result.Data.RoomName;
            viewModel.BillOperate = BillOperate.ChangeRoom;
            checkInInfoView.ShowDialog(View.ParentView);
        }

        [ObservableProperty]
        private Visibility changeValidTimeVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool changeValidTimeIsEnabled = true;

        /// <summary>
        /// 修改有效日期
        /// </summary>
        [RelayCommand]
        private async Task ChangeValidTime()
        {
            if (clientVar.CurrCardCode.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["未发现卡片"], true);
                return;
            }

            var result = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + clientVar.CurrCardCode);
            if (!result.Succeeded)
            {
                CardInfo = result.Errors;
                CardInfoForeground = "Red";
                return;
            }

            if (result.Data == null || result.Data.BillNo.IsNullOrWhiteSpace())
            {
                snackbarMessageQueue.Enqueue(L.Text["找不到制作当前卡的入住单号，不能执行此操作"], true);
                return;
            }

            // BillOperate.ChangeValidTime selects the validity action on the same dialog. The bill
            // number, default room and earlier checks match ChangeRoom exactly.
            var checkInInfoView = Ioc.Default.GetRequiredService<CheckInInfoView>();
            var viewModel = checkInInfoView.ViewModel.AS<CheckInInfoViewModel>();
            viewModel.BillNo = result.Data.BillNo;
            viewModel.DefaultRoom = result.Data.RoomName;
            viewModel.BillOperate = BillOperate.ChangeValidTime;
            checkInInfoView.ShowDialog(View.ParentView);
        }

        [ObservableProperty]
        private Visibility specialCardChangeValidTimeVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool specialCardChangeValidTimeIsEnabled = true;

        /// <summary>
        /// 特殊卡修改有效日期
        /// </summary>
        [RelayCommand]
        private void SpecialCardChangeValidTime()
        {
            // Only types 2, 3, 5, 14 and 20 open the validity dialog. These are the same types for
            // which OnCardChange shows this button.
            if (clientVar.CurrCardTypeCode is 2
                or 3
                or 5
                or 14
                or 20)
            {
                // Unlike the guest-card actions, this needs no server lookup. The dialog gets the
                // card code and type code straight from clientVar as they are when the command
                // runs.
                var changeValidTimeView = Ioc.Default.GetRequiredService<ChangeValidTimeView>();
                var viewModel = changeValidTimeView.ViewModel.AS<ChangeValidTimeViewModel>();
                viewModel.CardCode = clientVar.CurrCardCode;
                viewModel.CardTypeCode = clientVar.CurrCardTypeCode;
                changeValidTimeView.ShowDialog(View.ParentView);
            }
        }

        [ObservableProperty]
        private Visibility readAuthCardVisibility = Visibility.Collapsed;

        [RelayCommand]
        private void ReadAuthCard()
        {
            // The authorization dialog is shown with null as its parent. Every other dialog in
            // this class passes View.ParentView.
            Ioc.Default.GetRequiredService<AuthorizationCardView>().ShowDialog(null, false, null, 800, null, null, 600, null, null);
        }

        [ObservableProperty]
        private Visibility downloadRoomInfoVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool downloadRoomInfoIsEnabled = true;

        [RelayCommand]
        private void DownloadRoomInfo()
        {
            // This button is visible only in the layout set by ShowHandSimCtrlButtons, so it can
            // be clicked only while that hand-held status is shown.
            Ioc.Default.GetRequiredService<RoomInfoView>()
            .ShowDialog(View.ParentView, false, 1024, null, null, 768, null, null, true);
        }

        [ObservableProperty]
        private Visibility handSimSettingVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool handSimSettingIsEnabled = true;

        [RelayCommand]
        private void HandSimSetting()
        {
            // Like room download, this button is made visible only by ShowHandSimCtrlButtons. Its
            // enabled flag does not come from HasPower: Loaded sets it from the user ID alone.
            var handSimSettingView = Ioc.Default.GetRequiredService<HandSimSettingView>();
            handSimSettingView.ShowDialog(View.ParentView);
        }

        /// <summary>
        /// Return and batch return have only an IsEnabled flag and no Visibility field. The layout
        /// methods never hide them, so they stay available whatever card type is shown.
        /// </summary>
        [ObservableProperty]
        private bool returnCardIsEnabled = true;

        [RelayCommand]
        private async Task ReturnCard()
        {
            // The sequence has four steps. First, refuse a card that the server shows as lost.
            // Then let checkRewriterService prepare the issue. Then cancel the card on the reader,
            // retrying for as long as the user agrees. Last, record the return on the server. Any
            // step that fails ends the command without running the later ones.
            try
            {
                // The loss check runs only when a card code is known. A reported-lost card is not
                // returned, so it keeps working on the locks that do not have it blocked.
                if (clientVar.CurrCardCode.IsNotNullOrEmpty())
                {
                    var result1 = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + clientVar.CurrCardCode);
                    if (!result1.Succeeded)
                    {
                        CardInfo = result1.Errors;
                        CardInfoForeground = "Red";
                        return;
                    }
                    else if (result1.Data?.State == 2)
                    {
                        snackbarMessageQueue.Enqueue(L.Text["当前卡已被挂失，如果要继续使用，请取消挂失该卡，否则在已挂失该卡的门锁上无法使用"], true);
                        return;
                    }
                }

                // PreparedIssue receives the view. A false result ends the command with no message
                // of its own, before IsMakingCard is set. The finally block still runs and writes
                // false.
                if (!await checkRewriterService.PreparedIssue(View))
                {
                    return;
                }

                // IsMakingCard stays true from before the reader call until the finally block,
                // which clears it on every exit: success, a declined retry, a server error or an
                // exception.
                clientVar.IsMakingCard = true;

                // result is declared outside the loop so the successful reader result, whose Data
                // holds the card number, is still in scope after break.
                Result<string> result;
                // The reader cancel is retried only while the user confirms the retry. Declining
                // leaves without calling the server.
                while (true)
                {
                    result = await readerService.LS_CancelCard();
                    if (result.Status != 1)
                    {
                        // The reader message goes through TranslateErrorX before it is shown. The
                        // answer is compared with the WinForms DialogResult.Yes, so any other
                        // answer counts as declining.
                        if (await View.ShowConfirm(result.Message.TranslateErrorX(), L.Text["回收卡失败,是否重试?"]) == System.Windows.Forms.DialogResult.Yes)
                        {
                            continue;
                        }
                        return;
                    }
                    break;
                }

                // The return is recorded using the card number the reader reports back, not the
                // earlier code. It marks the card unused and marks the user as having left.
                var cardNo = result.Data;

                // CardState 0 is the value that ShowCardInfo displays as unused. The int returned
                // by the server is not read; only Succeeded decides between the error dialog and
                // the success notice.
                var res = await httpClient.PostJsonAsync<ObdaNo.Application.Contracts.Dtos.MakeCardRecord.ReturnCardDto, int>("/Api/MakeCardRecord/ReturnCard",
                    new ObdaNo.Application.Contracts.Dtos.MakeCardRecord.ReturnCardDto()
                    {
                        CardCode = cardNo,
                        CardState = 0,
                        IsCardOperate = true,
                        ChangeValidTime = false,
                        SetUserStateLeaved = true,
                        UpdateUserState = true
                    });
                if (!res.Succeeded)
                {
                    await View.ShowError(res.Errors, "Error");
                    return;
                }

                snackbarMessageQueue.Enqueue(L.Text["回收卡片成功"], true);
            }
            catch (Exception ex)
            {
                // Exceptions from any step, whether the HTTP calls, the reader or the confirmation
                // dialog, end up here as an error dialog with the exception message. Nothing is
                // rethrown, so the command never faults.
                await View.ShowError(ex.Message, "Error");
            }
            finally
            {
                clientVar.IsMakingCard = false;
            }
        }

        [ObservableProperty]
        private bool batchReturnGuestCardIsEnabled = true;

        [RelayCommand]
        private void BatchReturnGuestCard()
        {
            // No card has to be present. The batch dialog opens whatever the current card is, and
            // its button is never hidden.
            var batchReturnGuestCardView = Ioc.Default.GetRequiredService<BatchReturnGuestCardView>();
            batchReturnGuestCardView.ShowDialog(View.ParentView);
        }

        /// <summary>
        /// 对当前卡操作
        /// </summary>
        public async ValueTask OnCardChange()
        {
            // The button layout is chosen first and the detail text second. Type 99, the empty
            // guest card, falls through to hiding all buttons and uses its own display with no
            // server lookup.
            if (clientVar.CurrCardCode.IsNullOrWhiteSpace()) // 未发现卡
            {
                // ShowCardNotFound returns before any button or text work. With no card code, the
                // refresh never calls the server or the reader.
                ShowCardNotFound();
                return;
            }
            else if (clientVar.CurrCardTypeCode == 10 && clientVar.ReaderType == ReaderType.Ml_Comm_Driver) // 数据卡
            {
                // Type 10 counts as a data card only on the Ml_Comm_Driver reader. On other
                // readers it falls through to HideAllButtons but still gets its one-line detail
                // text from ShowCardInfo.
                ShowDataCardCtrlButtons();
            }
            else if (clientVar.CurrCardTypeCode == 1) // 宾客卡
            {
                ShowGuestCardCtrlButtons();
            }
            else if (clientVar.CurrCardTypeCode == 0) // 授权卡
            {
                ShowReadAuthCardCtrlButtons();
            }
            else if (clientVar.CurrCardTypeCode is 2
                or 3
                or 5
                or 14
                or 20)
            {
                ShowChangeSpecialCardValidTimeCtrlButtons();
            }
            else
            {
                HideAllButtons();
            }

            if (clientVar.CurrCardTypeCode == 99) // 空宾客卡
            {
                ShowEmptyGuestCardInfo();
            }
            else
            {
                // ShowCardInfo is awaited, so RefreshCardInfo, OnDbCardInfoChanged and Loaded
                // carry on only after the whole text has been built or an error written.
                await ShowCardInfo();
            }
        }

        /// <summary>
        /// 显示数据卡的控制按钮
        /// </summary>
        public void ShowDataCardCtrlButtons()
        {
            // Each layout method sets all nine Visibility fields. The result depends only on which
            // method ran last, never on the layout before it. A new button needs a line in every
            // one of these methods.
            ViewLockInfoVisibility = Visibility.Visible;
            ViewOpenLockDataVisibility = Visibility.Visible;
            ViewBillInfoVisibility = Visibility.Collapsed;
            ChangeRoomVisibility = Visibility.Collapsed;
            ChangeValidTimeVisibility = Visibility.Collapsed;
            SpecialCardChangeValidTimeVisibility = Visibility.Collapsed;
            ReadAuthCardVisibility = Visibility.Collapsed;
            DownloadRoomInfoVisibility = Visibility.Collapsed;
            HandSimSettingVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示读取授权的控制按钮
        /// </summary>
        public void ShowReadAuthCardCtrlButtons()
        {
            // Only the read-authorization button shows. OnCardChange chooses this layout for type
            // 0, the authorization card.
            ViewLockInfoVisibility = Visibility.Collapsed;
            ViewOpenLockDataVisibility = Visibility.Collapsed;
            ViewBillInfoVisibility = Visibility.Collapsed;
            ChangeRoomVisibility = Visibility.Collapsed;
            ChangeValidTimeVisibility = Visibility.Collapsed;
            SpecialCardChangeValidTimeVisibility = Visibility.Collapsed;
            ReadAuthCardVisibility = Visibility.Visible;
            DownloadRoomInfoVisibility = Visibility.Collapsed;
            HandSimSettingVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示特殊卡修改有效日期的控制按钮
        /// </summary>
        public void ShowChangeSpecialCardValidTimeCtrlButtons()
        {
            // Only the special-card validity button shows. OnCardChange chooses this layout for
            // types 2, 3, 5, 14 and 20.
            ViewLockInfoVisibility = Visibility.Collapsed;
            ViewOpenLockDataVisibility = Visibility.Collapsed;
            ViewBillInfoVisibility = Visibility.Collapsed;
            ChangeRoomVisibility = Visibility.Collapsed;
            ChangeValidTimeVisibility = Visibility.Collapsed;
            SpecialCardChangeValidTimeVisibility = Visibility.Visible;
            ReadAuthCardVisibility = Visibility.Collapsed;
            DownloadRoomInfoVisibility = Visibility.Collapsed;
            HandSimSettingVisibility = Visibility.Collapsed;
        }

        public void ShowReaderNotConnect()
        {
            // These Show* methods return early when the status already matches, so repeated
            // notices do not reset fields or re-raise property changes. ShowCardInfo sets status 1
            // unconditionally, so a later not-found state renders again.
            if (CardInfoDisplayStatus == 4)
            {
                return;
            }

            // Setting these fields to "N/A" also triggers the On*Changed hooks. The hooks gray the
            // fields out, and through CardCode they clear CardEncryptMode. Unlike
            // ShowCardNotFound, this method leaves clientVar.CurrCardState as it is.
            CardType = "N/A";
            CardCode = "N/A";
            UserName = "N/A";
            RoomName = "N/A";
            CardInfo = L.Text["发卡器未连接"];
            CardInfoForeground = "Red";
            CardInfoDisplayStatus = 4;
            HideAllButtons();
        }

        /// <summary>
        /// 显示未发现卡片
        /// </summary>
        public void ShowCardNotFound()
        {
            // OnCardChange calls this for every empty card code. The status check means the fields
            // and buttons are reset only on the first empty notice after a card was shown.
            if (CardInfoDisplayStatus == 2)
            {
                return;
            }

            CardType = "N/A";
            CardCode = "N/A";
            UserName = "N/A";
            RoomName = "N/A";
            CardInfo = L.Text["未发现卡片"];
            CardInfoForeground = "Red";
            CardInfoDisplayStatus = 2;
            // The cached card state is cleared so that other code does not act on the state of a
            // removed card.
            clientVar.CurrCardState = null;
            HideAllButtons();
        }

        /// <summary>
        /// 隐藏控制按钮
        /// </summary>
        public void HideAllButtons()
        {
            ViewLockInfoVisibility = Visibility.Collapsed;
            ViewOpenLockDataVisibility = Visibility.Collapsed;
            ViewBillInfoVisibility = Visibility.Collapsed;
            ChangeRoomVisibility = Visibility.Collapsed;
            ChangeValidTimeVisibility = Visibility.Collapsed;
            SpecialCardChangeValidTimeVisibility = Visibility.Collapsed;
            ReadAuthCardVisibility = Visibility.Collapsed;
            DownloadRoomInfoVisibility = Visibility.Collapsed;
            HandSimSettingVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This shows the hand-held status in blue, with lock info, open records, room download and
        /// hand-held setting visible. The last two are visible in no other layout. Like the other
        /// status methods, it returns at once if status 3 is already showing, so the buttons are
        /// not set again.
        /// </summary>
        public void ShowHandSimCtrlButtons()
        {
            if (CardInfoDisplayStatus == 3)
            {
                return;
            }

            CardType = "N/A";
            CardCode = "N/A";
            UserName = "N/A";
            RoomName = "N/A";
            CardInfo = L.Text["手持机连接中"];
            CardInfoForeground = "Blue";
            CardInfoDisplayStatus = 3;
            ViewLockInfoVisibility = Visibility.Visible;
            ViewOpenLockDataVisibility = Visibility.Visible;
            ViewBillInfoVisibility = Visibility.Collapsed;
            ChangeRoomVisibility = Visibility.Collapsed;
            ChangeValidTimeVisibility = Visibility.Collapsed;
            SpecialCardChangeValidTimeVisibility = Visibility.Collapsed;
            ReadAuthCardVisibility = Visibility.Collapsed;
            DownloadRoomInfoVisibility = Visibility.Visible;
            HandSimSettingVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Type 1 guest cards get the three bill-based actions. Each of them fetches the bill
        /// number from the server when clicked, so showing a button does not mean a bill exists.
        /// </summary>
        public void ShowGuestCardCtrlButtons()
        {
            ViewLockInfoVisibility = Visibility.Collapsed;
            ViewOpenLockDataVisibility = Visibility.Collapsed;
            ViewBillInfoVisibility = Visibility.Visible;
            ChangeRoomVisibility = Visibility.Visible;
            ChangeValidTimeVisibility = Visibility.Visible;
            SpecialCardChangeValidTimeVisibility = Visibility.Collapsed;
            ReadAuthCardVisibility = Visibility.Collapsed;
            DownloadRoomInfoVisibility = Visibility.Collapsed;
            HandSimSettingVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This builds the view from reader data alone. There is no server call, the type text is
        /// the empty-card label rather than a cardTypes lookup, and no buttons are changed. It sets
        /// status 1 like ShowCardInfo.
        /// </summary>
        public void ShowEmptyGuestCardInfo()
        {
            CardInfoDisplayStatus = 1;
            CardType = L.Text["空卡"];
            // CardCode is set before CardEncryptMode. The CardCode hook blanks the mode when the
            // code is "N/A", and the next line then overwrites it. In the other order, an "N/A"
            // code would leave the mode empty.
            CardCode = clientVar.CurrCardCode ?? "N/A";
            CardEncryptMode = readerService.IsNewEncryptMode(clientVar.CurrCardInfo) ? "1" : "0";
            UserName = "N/A";
            RoomName = "N/A";
            CardInfo = L.Text["空宾客卡"] + Environment.NewLine
                + CardEncryptMode + Environment.NewLine;
            CardInfoForeground = "Green";
            clientVar.CurrCardState = null;
        }

        /// <summary>
        /// 显示制作单信息
        /// </summary>
        public async Task ShowCardInfo()
        {
            CardInfoDisplayStatus = 1;
            // CardType comes from the cardTypes lookup by type code. An unknown or null code shows
            // "N/A", which also turns the type gray through its hook.
            CardType = cardTypes.Items.FirstOrDefault(c => c.TypeCode == clientVar.CurrCardTypeCode)?.TypeName ?? "N/A";
            CardCode = clientVar.CurrCardCode ?? "N/A";
            CardEncryptMode = readerService.IsNewEncryptMode(clientVar.CurrCardInfo) ? "1" : "0";

            // Uses CardCode, which has just been set to the current code or "N/A". An empty code
            // never reaches here because OnCardChange returns first.
            var result = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + CardCode);
            // When the lookup fails, the UserName and RoomName left from the previous card stay on
            // screen next to the error text, and CurrCardState is not updated.
            if (!result.Succeeded)
            {
                CardInfo = result.Errors;
                CardInfoForeground = "Red";
                return;
            }

            var dto = result.Data;
            // A successful call with no data leaves user and room as "N/A" and CurrCardState null.
            // The detail text below is still built from the reader's card info, and every dto
            // field it reads is guarded for null.
            UserName = dto?.UserName ?? "N/A";
            RoomName = dto?.RoomName ?? "N/A";
            // The server state is cached on clientVar, and ShowCardNotFound and
            // ShowEmptyGuestCardInfo clear it. This keeps it tied to the card that is currently
            // displayed.
            clientVar.CurrCardState = dto?.State;

            var currCardInfo = clientVar.CurrCardInfo;
            // CurrCardInfo can be null even with a card code present. In that case the server
            // fields stay set but the details are replaced by an error.
            if (currCardInfo == null)
            {
                CardInfo = L.Text["卡片信息为空"];
                CardInfoForeground = "Red";
                return;
            }

            // currCardInfo is a nullable struct, so Value returns a copy. Every case below reads
            // only this copy, even across the awaits, so a card change part-way through does not
            // mix fields from two cards.
            var cardInfo = currCardInfo.Value;
            StringBuilder carInfoSb = new StringBuilder();
            // Each case appends the section for one type code. Types with no case, such as 12, and
            // a null type add nothing here. They can still get the replacement-number, lost and
            // encryption lines below.
            switch (clientVar.CurrCardTypeCode)
            {
                case 0:
                    {
                        // Only the authorization card reads the ROM again. A Status of 1 counts as
                        // a successful read, and only then is cardSeries checked.
                        var cardBaseInfo = await readerService.LS_ReadRomEx1();
                        if (cardBaseInfo.Status == 1)
                        {
                            // The sector line is skipped only when the ROM read succeeds and
                            // reports series 16. If the read fails, the sector is still shown.
                            if (cardBaseInfo.Data.cardSeries != 16)
                            {
                                carInfoSb.Append(L.Text["扇区号:"] + Environment.NewLine);
                                carInfoSb.Append(Space2 + cardInfo.MF1NewSecotr.ToString() + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(L.Text["扇区号:"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + cardInfo.MF1NewSecotr.ToString() + Environment.NewLine);
                        }

                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        // Flag bits from bit 2 upward are shown as a raw number. For example,
                        // flags 0b10100 display as 5.
                        carInfoSb.Append(Space2 + (cardInfo.iCardFlags >> 2) + Environment.NewLine);
                        var supportCardTypes = new List<string>();
                        if (clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
                        {
                            // For authorization cards on this reader, bit 5 clear means MF1 is
                            // supported, and bit 6 set means Ultralight is supported.
                            if ((cardInfo.iCardFlags & (1 << 5)) == 0)
                            {
                                supportCardTypes.Add("MF1");
                            }
                            if ((cardInfo.iCardFlags & (1 << 6)) != 0)
                            {
                                supportCardTypes.Add("Ultralight");
                            }
                        }
                        else if (clientVar.ReaderType == ReaderType.SerialComm_1)
                        {
                            // SerialComm_1 readers always list T5557. Other reader types add
                            // nothing, and then the supported-types heading is left out too.
                            supportCardTypes.Add("T5557");
                        }
                        if (supportCardTypes.Count > 0)
                        {
                            carInfoSb.Append(L.Text["支持卡片种类"] + ":" + Environment.NewLine);
                            var supportCardTypesStr = string.Join("、", supportCardTypes);
                            carInfoSb.Append(Space2 + supportCardTypesStr + Environment.NewLine);
                        }

                        // 判断授权卡
                        if (cardInfo.ClientCardClientNo?.Length >= 8 && cardInfo.ClientCardClientNo.Substring(4, 4) == "3357")
                        {
                            carInfoSb.Append(L.Text["检测到样锁授权卡"] + Environment.NewLine);
                        }

                        carInfoSb.Append(Environment.NewLine + L.Text["请妥善保管授权卡"] + Environment.NewLine);
                    }
                    break;
                case 1:
                    {
                        // The first room entry is the card's own lock, and any further entries are
                        // the friend rooms listed below.
                        var roomList = cardInfo.RoomList.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                        carInfoSb.Append(L.Text["门锁号:"] + Environment.NewLine);
                        // Example: a RoomList of "101 205 206" splits into three entries. "101" is
                        // shown here as the card's own lock, after EreaseLockNoZero, and "205" and
                        // "206" are left for the friend-room section.
                        carInfoSb.Append(Space2 + roomList.FirstOrDefault().EreaseLockNoZero() + Environment.NewLine);
                        carInfoSb.Append(L.Text["入住时间:"] + Environment.NewLine);
                        // Start and end times are stored on the card as text. Each is converted
                        // with ToDateTime and printed with ToString, so what is shown is the
                        // converted value, not the raw text.
                        carInfoSb.Append(Space2 + cardInfo.SDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["预离时间:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        // The area section appears only when System_UseArea is true. SystemConfig
                        // must already have been loaded by Loaded, because it is read here and in
                        // the replacement-number check without a null test.
                        if (SystemConfig.System_UseArea == true)
                        {
                            carInfoSb.Append(L.Text["可开区域:"] + Environment.NewLine);
                            // The value "000" in the area list means an empty slot and is dropped.
                            // Codes are matched by their integer value, so "007" matches area 7.
                            // Codes with no match show as undefined.
                            var areaList = cardInfo.cAreaList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                .Where(areaCode => areaCode != "000").ToList();
                            if (areaList.Count > 0)
                            {
                                foreach (var areaCode in areaList)
                                {
                                    var areaName = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode.ToInt(0))?.AreaName ?? L.Text["未定义"];
                                    carInfoSb.Append(Space2 + areaCode + " - " + areaName + Environment.NewLine);
                                }
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                            }
                        }
                        // Floors appear only when elevators are enabled and the reader is
                        // Ml_Comm_Driver. A blank list shows none. A list starting with "255"
                        // shows unrestricted, so "255" and "255.1" both mean no limit. Any other
                        // list is printed exactly as stored.
                        if (SystemConfig.System_UseElevator == true && clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
                        {
                            carInfoSb.Append(L.Text["可开电梯楼层:"] + Environment.NewLine);
                            if (cardInfo.FloorList.IsNullOrWhiteSpace())
                            {
                                carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                            }
                            else if (cardInfo.FloorList.StartsWith("255", StringComparison.OrdinalIgnoreCase))
                            {
                                carInfoSb.Append(Space2 + L.Text["不限制"] + Environment.NewLine);
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + cardInfo.FloorList + Environment.NewLine);
                            }
                        }
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        // In guest cards, bit 3 set means the card does not replace earlier cards
                        // (D), and bit 3 clear means it does (N).
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 3)) == (1 << 3))
                        {
                            carInfoSb.Append(Space2 + L.Text["不顶替前卡"] + "(D)" + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["顶替前卡"] + "(N)" + Environment.NewLine);
                        }
                        // Bit 5 marks a one-time guest card, and bit 7 marks that check-in time is
                        // checked. Each adds a line only when it is set. Unlike bits 0 and 3, a
                        // clear bit adds no opposite line.
                        if ((cardInfo.iCardFlags & (1 << 5)) == (1 << 5))
                        {
                            carInfoSb.Append(Space2 + L.Text["一次性宾客卡"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 7)) == (1 << 7))
                        {
                            carInfoSb.Append(Space2 + L.Text["检测入住时间"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["可开亲友房:"] + Environment.NewLine);
                        // roomList[1..] needs at least two entries, and the Length check ensures
                        // that. With only the card's own lock, the friend-room line shows none and
                        // no server call is made.
                        if (roomList.Length > 1)
                        {
                            // Friend lock numbers are turned into room names on the server. If
                            // that call fails, the raw lock numbers are shown instead.
                            var friendRoomList = roomList[1..].ToList();
                            var roomResult = await httpClient.PostJsonAsync<List<string>, List<ObdaNo.Domain.Model.Entities.RoomInfo>>("/Api/RoomInfo/ReadByLockNoList", friendRoomList);
                            if (roomResult.Succeeded)
                            {
                                // The names are printed in the order and number the server returns
                                // them. They are not matched back against the lock numbers sent.
                                carInfoSb.Append(Space2 + roomResult.Data.Select(r => r.RoomName).StringJoin(",") + Environment.NewLine);
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + friendRoomList.StringJoin(",") + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["卡片状态:"] + Environment.NewLine);
                        // The state comes from the server record, not from the card. With no
                        // record, dto?.State is null and the unknown label is shown. Cases 0 to 4
                        // use the same numbering as the CardState sent by ReturnCard and the lost
                        // check there.
                        switch (dto?.State)
                        {
                            case 0:
                                carInfoSb.Append(Space2 + L.Text["未使用"] + Environment.NewLine);
                                break;
                            case 1:
                                carInfoSb.Append(Space2 + L.Text["正在使用"] + Environment.NewLine);
                                // dto cannot be null here. A null dto gives a null state, which
                                // can only reach default.
                                if (dto.IsPlanOrder == true)
                                {
                                    carInfoSb.Append(Space2 + L.Text["预定房卡"] + Environment.NewLine);
                                }
                                break;
                            case 2:
                                carInfoSb.Append(Space2 + L.Text["已挂失"] + Environment.NewLine);
                                break;
                            case 3:
                                carInfoSb.Append(Space2 + L.Text["预定"] + Environment.NewLine);
                                break;
                            case 4:
                                carInfoSb.Append(Space2 + L.Text["无卡退房"] + Environment.NewLine);
                                break;
                            default:
                                carInfoSb.Append(Space2 + L.Text["未知"] + Environment.NewLine);
                                break;
                        }
                        // Consumption details are looked up only when consumption is enabled and
                        // the server returned a card record, because the lookup is keyed on that
                        // record's AutoCode.
                        if (clientVar.EnableConsume == true && dto != null)
                        {
                            carInfoSb.Append(L.Text["计次消费明细:"] + Environment.NewLine);
                            var consumeResult = await httpClient.PostAsync<List<CardConsumeOrders>>($"/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo/{dto.AutoCode}");
                            // Each detail line shows the consume type name, or the numeric
                            // TypeCode when the name is missing, followed by LeftTimes. For
                            // example, type 3 with 5 left and no name prints "3 - 5". A failed
                            // call and an empty list both print none.
                            if (consumeResult != null && consumeResult.Succeeded && consumeResult.Data != null && consumeResult.Data.Count > 0)
                            {
                                foreach (var consumeOrderDetail in consumeResult.Data)
                                {
                                    var consumeName = CardConsumeTypes.FirstOrDefault(c => c.TypeCode == consumeOrderDetail.TypeCode)?.ConsumeName ?? consumeOrderDetail.TypeCode.ToString();
                                    carInfoSb.Append(Space2 + consumeName + " - " + consumeOrderDetail.LeftTimes + Environment.NewLine);
                                }
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        // Type 2 shows buildings, the extended floor list, expiry, three unlock
                        // time slots and two flag lines. Bit 0 allows opening a deadlocked door,
                        // and bit 1 selects passage-door mode.
                        carInfoSb.Append(L.Text["楼栋号:"] + Environment.NewLine);
                        // Building codes use the same '.'-separated format as area codes, with
                        // "000" as an empty slot. Example: "001.000.003" gives "001" and "003",
                        // each printed as code - name. Unlike areas, codes are matched to names as
                        // exact text.
                        var buildingList = cardInfo.BuildingList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(buildingCode => buildingCode != "000").ToList();
                        if (buildingList.Count > 0)
                        {
                            foreach (var buildingCode in buildingList)
                            {
                                var buildingName = Buildings.FirstOrDefault(a => a.BuildingCode == buildingCode)?.BuildingName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + buildingCode + " - " + buildingName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["楼层号:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.FloorListExtended + Environment.NewLine);
                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["开锁时段:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["时段1:"] + Environment.NewLine);
                        // Each slot prints its start and end as stored, joined by "~". All three
                        // slots are printed whether or not a slot is in use.
                        carInfoSb.Append(Space4 + cardInfo.StartTime1 + "~" + cardInfo.EndTime1 + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["时段2:"] + Environment.NewLine);
                        carInfoSb.Append(Space4 + cardInfo.StartTime2 + "~" + cardInfo.EndTime2 + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["时段3:"] + Environment.NewLine);
                        carInfoSb.Append(Space4 + cardInfo.StartTime3 + "~" + cardInfo.EndTime3 + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 3:
                    {
                        // Type 3 repeats type 2 without the floor list and without time slots:
                        // buildings, expiry and the same two flag lines.
                        carInfoSb.Append(L.Text["楼栋号:"] + Environment.NewLine);
                        var buildingList = cardInfo.BuildingList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(buildingCode => buildingCode != "000").ToList();
                        if (buildingList.Count > 0)
                        {
                            foreach (var buildingCode in buildingList)
                            {
                                var buildingName = Buildings.FirstOrDefault(a => a.BuildingCode == buildingCode)?.BuildingName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + buildingCode + " - " + buildingName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }

                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 4:
                    {
                        // Type 4 has only the two flag lines here. Its replacement numbers are
                        // added after the switch.
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 5:
                    {
                        // Type 5 shows expiry and the same two flag lines as types 2 to 4, with no
                        // building or floor data.
                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 6:
                    {
                        // Type 6 reads the flag bits differently from the guest and staff types.
                        // Bit 5 forbids the false-lock alarm, bit 4 is meeting-door passage mode,
                        // bit 9 allows opening a deadlocked door, and bits 10, 8 and 12 match the
                        // lock-setting card. Every set bit gets a line, and clear bits add
                        // nothing. RoomList is used whole here, not split on spaces.
                        carInfoSb.Append(L.Text["门锁号:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.RoomList.EreaseLockNoZero() + Environment.NewLine);
                        carInfoSb.Append(L.Text["区域设置:"] + Environment.NewLine);
                        var areaList = cardInfo.cAreaList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(areaCode => areaCode != "000").ToList();
                        if (areaList.Count > 0)
                        {
                            foreach (var areaCode in areaList)
                            {
                                var areaName = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode.ToInt(0))?.AreaName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + areaCode + " - " + areaName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["卡片时间:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.SDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 5)) == (1 << 5))
                        {
                            carInfoSb.Append(Space2 + L.Text["禁止假锁报警"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 4)) == (1 << 4))
                        {
                            carInfoSb.Append(Space2 + L.Text["会议门(通道模式)"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 9)) == (1 << 9))
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 10)) == (1 << 10))
                        {
                            carInfoSb.Append(Space2 + L.Text["取消开关门的音乐声"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 8)) == (1 << 8))
                        {
                            carInfoSb.Append(Space2 + L.Text["压把手立即上锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 12)) == (1 << 12))
                        {
                            carInfoSb.Append(Space2 + L.Text["切换反锁闪灯提示"] + Environment.NewLine);
                        }
                    }
                    break;
                case 7:
                    // Type 7 shows only the reported-lost card number.
                    carInfoSb.Append(L.Text["挂失卡号:"] + Environment.NewLine);
                    // This takes only the first 8 characters of the lost card number. LostCardNo
                    // must be at least 8 characters long, or Substring throws.
                    carInfoSb.Append(Space2 + cardInfo.LostCardNo.Substring(0, 8) + Environment.NewLine);
                    break;
                case 8:
                    // Type 8 uses the same 8-character rule as type 7, for the card number whose
                    // loss is cancelled. For example, "12345678AB" is shown as "12345678".
                    carInfoSb.Append(L.Text["取消挂失卡号:"] + Environment.NewLine);
                    carInfoSb.Append(Space2 + cardInfo.LostCardNo.Substring(0, 8) + Environment.NewLine);
                    break;
                case 9:
                    carInfoSb.Append(L.Text["卡片时间:"] + Environment.NewLine);
                    carInfoSb.Append(Space2 + cardInfo.SDateTime.ToDateTime().ToString() + Environment.NewLine);
                    // Summer-time settings appear only when iCardFlags equals exactly 1, not
                    // whenever bit 0 is set. With any other value, only the card time is shown.
                    if (cardInfo.iCardFlags == 1)
                    {
                        carInfoSb.Append(L.Text["设置夏令时:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["开始时间:"] + Environment.NewLine);

                        // The summer-time fields are split on '|' into a month, then a
                        // two-character week+day, then an hour. First() throws when a code has no
                        // entry in the lookup lists, and the catch in the caller does not cover
                        // this method, so a malformed field fails the whole refresh.
                        var begin = cardInfo.cSummerTimeStart.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        // For example, "3|21|2" splits into "3", "21" and "2". The month code
                        // comes from the first part, the week and weekday from the two characters
                        // of the second part, and the hour from the third part.
                        int month = begin[0].ToInt();
                        carInfoSb.Append(Space4 + months.Items.First(m => m.TypeCode == month).TypeName + Environment.NewLine);

                        // The first character of the second part is the week of the month and the
                        // second character is the weekday. For example, "23" means week 2, day 3.
                        var week = begin[1][0].ToInt();
                        carInfoSb.Append(Space4 + monthWeeks.Items.First(w => w.TypeCode == week).TypeName + Environment.NewLine);

                        var day = begin[1][1].ToInt();
                        carInfoSb.Append(Space4 + weekDays.Items.First(w => w.TypeCode == day).TypeName + Environment.NewLine);

                        // The stored hour has ":00" appended for display, so "2" is shown as
                        // "2:00".
                        var time = begin[2] + ":00";
                        carInfoSb.Append(Space4 + time + Environment.NewLine);

                        carInfoSb.Append(Space2 + L.Text["结束时间:"] + Environment.NewLine);

                        // The end time is read from cSummerTimeEnd the same way as the start, with
                        // its own variables, and the same First() lookups.
                        var end = cardInfo.cSummerTimeEnd.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        int month2 = end[0].ToInt();
                        carInfoSb.Append(Space4 + months.Items.First(m => m.TypeCode == month2).TypeName + Environment.NewLine);

                        var week2 = end[1][0].ToInt();
                        carInfoSb.Append(Space4 + monthWeeks.Items.First(w => w.TypeCode == week2).TypeName + Environment.NewLine);

                        var day2 = end[1][1].ToInt();
                        carInfoSb.Append(Space4 + weekDays.Items.First(w => w.TypeCode == day2).TypeName + Environment.NewLine);

                        var time2 = end[2] + ":00";
                        carInfoSb.Append(Space4 + time2 + Environment.NewLine);
                    }
                    break;
                case 10:
                    // Type 10 shows only a fixed message. Its lock-info and record buttons come
                    // from ShowDataCardCtrlButtons, and only on the Ml_Comm_Driver reader.
                    carInfoSb.Append(L.Text["此卡可以用来读取开锁记录和锁体信息"] + Environment.NewLine);
                    break;
                case 11:
                    {
                        // Types 11 and 13 show a start and an end only when the stored text is not
                        // blank, so either line, or both, can be missing.
                        if (cardInfo.SDateTime.IsNotNullOrWhiteSpace())
                        {
                            carInfoSb.Append(L.Text["起始时间:"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + cardInfo.SDateTime.ToDateTime().ToString() + Environment.NewLine);
                        }
                        if (cardInfo.EDateTime.IsNotNullOrWhiteSpace())
                        {
                            carInfoSb.Append(L.Text["结束时间:"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        }
                    }
                    break;
                case 13:
                    {
                        if (cardInfo.SDateTime.IsNotNullOrWhiteSpace())
                        {
                            carInfoSb.Append(L.Text["起始时间:"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + cardInfo.SDateTime.ToDateTime().ToString() + Environment.NewLine);
                        }
                        if (cardInfo.EDateTime.IsNotNullOrWhiteSpace())
                        {
                            carInfoSb.Append(L.Text["结束时间:"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        }
                    }
                    break;
                case 14:
                    {
                        carInfoSb.Append(L.Text["楼栋号:"] + Environment.NewLine);
                        // For types 14 and 20, bit 7 means all buildings and bit 6 means all
                        // floors. When set, these override the stored lists.
                        if ((cardInfo.iCardFlags & (1 << 7)) == (1 << 7))
                        {
                            carInfoSb.Append(Space2 + L.Text["全部"] + Environment.NewLine);
                        }
                        else
                        {
                            var buildingList = cardInfo.BuildingList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                .Where(buildingCode => buildingCode != "000").ToList();
                            if (buildingList.Count > 0)
                            {
                                foreach (var buildingCode in buildingList)
                                {
                                    var buildingName = Buildings.FirstOrDefault(a => a.BuildingCode == buildingCode)?.BuildingName ?? L.Text["未定义"];
                                    carInfoSb.Append(Space2 + buildingCode + " - " + buildingName + Environment.NewLine);
                                }
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                            }
                        }
                        carInfoSb.Append(L.Text["楼层号:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 6)) == (1 << 6))
                        {
                            carInfoSb.Append(Space2 + L.Text["全部"] + Environment.NewLine);
                        }
                        else
                        {
                            // When bit 6 is clear, FloorList is printed exactly as stored. Unlike
                            // the guest card, "255" gets no special treatment here.
                            carInfoSb.Append(Space2 + cardInfo.FloorList + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        // Bit 4 takes precedence over bit 5. When neither bit is set, the card is
                        // shown as doing both kinds of return.
                        if ((cardInfo.iCardFlags & (1 << 4)) == (1 << 4)) // 退宾客卡
                        {
                            // Example: flags with bits 4 and 5 both set, 0b110000, show only the
                            // guest-card return line. Flags with neither bit set show both lines.
                            carInfoSb.Append(Space2 + L.Text["退宾客卡"] + Environment.NewLine);
                        }
                        else if ((cardInfo.iCardFlags & (1 << 5)) == (1 << 5)) // 退多门卡
                        {
                            carInfoSb.Append(Space2 + L.Text["退多门卡"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["退宾客卡"] + Environment.NewLine);
                            carInfoSb.Append(Space2 + L.Text["退多门卡"] + Environment.NewLine);
                        }
                    }
                    break;
                case 15:
                    {
                        // Type 15 shows buildings, floors as stored, areas and the two flag lines.
                        // Its area section does not depend on System_UseArea, unlike the guest
                        // card's.
                        carInfoSb.Append(L.Text["楼栋号:"] + Environment.NewLine);
                        var buildingList = cardInfo.BuildingList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(buildingCode => buildingCode != "000").ToList();
                        if (buildingList.Count > 0)
                        {
                            foreach (var buildingCode in buildingList)
                            {
                                var buildingName = Buildings.FirstOrDefault(a => a.BuildingCode == buildingCode)?.BuildingName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + buildingCode + " - " + buildingName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["楼层号:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.FloorList + Environment.NewLine);
                        carInfoSb.Append(L.Text["可开区域:"] + Environment.NewLine);
                        var areaList = cardInfo.cAreaList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(areaCode => areaCode != "000").ToList();
                        if (areaList.Count > 0)
                        {
                            foreach (var areaCode in areaList)
                            {
                                var areaName = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode.ToInt(0))?.AreaName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + areaCode + " - " + areaName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 16:
                    // Type 16 shows only a fixed explanatory message.
                    carInfoSb.Append(L.Text["用来清空房号 ,只有清空之后,门锁才可以更改门锁号"] + Environment.NewLine);
                    break;
                case 17:
                    {
                        // Type 17 turns every lock number on the card into room names, not only
                        // the entries after the first as for guest cards. If the call fails, the
                        // raw numbers are joined with commas instead.
                        carInfoSb.Append(L.Text["房号:"] + Environment.NewLine);
                        var roomList = cardInfo.RoomList.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
                        var result2 = await httpClient.PostJsonAsync<List<string>, List<ObdaNo.Domain.Model.Entities.RoomInfo>>("/Api/RoomInfo/ReadByLockNoList", roomList);
                        if (result2.Succeeded)
                        {
                            carInfoSb.Append(Space2 + result2.Data.Select(r => r.RoomName).StringJoin(",") + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + roomList.StringJoin(",") + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["开锁时段:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["时段1:"] + Environment.NewLine);
                        carInfoSb.Append(Space4 + cardInfo.StartTime1 + "~" + cardInfo.EndTime1 + Environment.NewLine);
                        // Time slots 2 and 3 are shown only on the Ml_Comm_Driver reader. On other
                        // readers only slot 1 appears, whatever the card holds.
                        if (clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
                        {
                            carInfoSb.Append(Space2 + L.Text["时段2:"] + Environment.NewLine);
                            carInfoSb.Append(Space4 + cardInfo.StartTime2 + "~" + cardInfo.EndTime2 + Environment.NewLine);
                            carInfoSb.Append(Space2 + L.Text["时段3:"] + Environment.NewLine);
                            carInfoSb.Append(Space4 + cardInfo.StartTime3 + "~" + cardInfo.EndTime3 + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["可开区域:"] + Environment.NewLine);
                        var areaList = cardInfo.cAreaList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(areaCode => areaCode != "000").ToList();
                        if (areaList.Count > 0)
                        {
                            foreach (var areaCode in areaList)
                            {
                                var areaName = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode.ToInt(0))?.AreaName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + areaCode + " - " + areaName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 18:
                    {
                        // The lock-setting text is built by ReadLockSettingCardInfo from the same
                        // copy of the card info. The value passed here is always present, so that
                        // method's empty-string branch is not taken from this call.
                        var cardInfoBasicSetting = ReadLockSettingCardInfo(cardInfo);
                        carInfoSb.Append(cardInfoBasicSetting);
                    }
                    break;
                case 19:
                    {
                        // Type 19 shows the whole RoomList as one lock number, plus the same two
                        // flag lines as types 2 to 5.
                        carInfoSb.Append(L.Text["门锁号:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.RoomList.EreaseLockNoZero() + Environment.NewLine);
                        carInfoSb.Append(L.Text["附加功能:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 0)) == (1 << 0)) // 反锁
                        {
                            carInfoSb.Append(Space2 + L.Text["可开反锁"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["不可开反锁"] + Environment.NewLine);
                        }
                        if ((cardInfo.iCardFlags & (1 << 1)) == (1 << 1)) // 通道
                        {
                            carInfoSb.Append(Space2 + L.Text["通道门模式"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["非通道门模式"] + Environment.NewLine);
                        }
                    }
                    break;
                case 20:
                    {
                        // Type 20 uses the type 14 rules for buildings and floors, then expiry,
                        // the type 17 rule for time slots, and areas. It has no flag section.
                        carInfoSb.Append(L.Text["楼栋号:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 7)) == (1 << 7))
                        {
                            carInfoSb.Append(Space2 + L.Text["全部"] + Environment.NewLine);
                        }
                        else
                        {
                            var buildingList = cardInfo.BuildingList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                .Where(buildingCode => buildingCode != "000").ToList();
                            if (buildingList.Count > 0)
                            {
                                foreach (var buildingCode in buildingList)
                                {
                                    var buildingName = Buildings.FirstOrDefault(a => a.BuildingCode == buildingCode)?.BuildingName ?? L.Text["未定义"];
                                    carInfoSb.Append(Space2 + buildingCode + " - " + buildingName + Environment.NewLine);
                                }
                            }
                            else
                            {
                                carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                            }
                        }
                        carInfoSb.Append(L.Text["楼层号:"] + Environment.NewLine);
                        if ((cardInfo.iCardFlags & (1 << 6)) == (1 << 6))
                        {
                            carInfoSb.Append(Space2 + L.Text["全部"] + Environment.NewLine);
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + cardInfo.FloorList + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["有效期至:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + cardInfo.EDateTime.ToDateTime().ToString() + Environment.NewLine);
                        carInfoSb.Append(L.Text["开锁时段:"] + Environment.NewLine);
                        carInfoSb.Append(Space2 + L.Text["时段1:"] + Environment.NewLine);
                        carInfoSb.Append(Space4 + cardInfo.StartTime1 + "~" + cardInfo.EndTime1 + Environment.NewLine);
                        if (clientVar.ReaderType == ReaderType.Ml_Comm_Driver)
                        {
                            carInfoSb.Append(Space2 + L.Text["时段2:"] + Environment.NewLine);
                            carInfoSb.Append(Space4 + cardInfo.StartTime2 + "~" + cardInfo.EndTime2 + Environment.NewLine);
                            carInfoSb.Append(Space2 + L.Text["时段3:"] + Environment.NewLine);
                            carInfoSb.Append(Space4 + cardInfo.StartTime3 + "~" + cardInfo.EndTime3 + Environment.NewLine);
                        }
                        carInfoSb.Append(L.Text["可开区域:"] + Environment.NewLine);
                        var areaList = cardInfo.cAreaList.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                            .Where(areaCode => areaCode != "000").ToList();
                        if (areaList.Count > 0)
                        {
                            foreach (var areaCode in areaList)
                            {
                                var areaName = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode.ToInt(0))?.AreaName ?? L.Text["未定义"];
                                carInfoSb.Append(Space2 + areaCode + " - " + areaName + Environment.NewLine);
                            }
                        }
                        else
                        {
                            carInfoSb.Append(Space2 + L.Text["无"] + Environment.NewLine);
                        }
                    }
                    break;
                case 21:
                    // Types 21 and 22 show only a fixed message each.
                    carInfoSb.Append(L.Text["刷卡后，可以启动添加APP和添加遥控器"] + Environment.NewLine);
                    break;
                case 22:
                    carInfoSb.Append(L.Text["刷卡后，将会删除APP和全部遥控器"] + Environment.NewLine);
                    break;
                case 23:
                    // Type 23 reads the reader again through ReadParaSettingCardInfo instead of
                    // using cardInfo. If that read fails, an empty string is appended and the
                    // section is simply missing.
                    string cardInfoSetting = ReadParaSettingCardInfo();
                    carInfoSb.Append(cardInfoSetting);
                    break;
                default:
                    break;
            }

            // Replacement numbers are shown only for card types 2, 3, 4, 5, 12, 14, 17, 18 and 19,
            // and only when System_ShowReplaceNo is on. The latest number comes from the server
            // for this card type and the room name shown above, so RoomName must already be set by
            // this point.
            if (SystemConfig.System_ShowReplaceNo == true
                && clientVar.CurrCardTypeCode is
                2
                or 3
                or 4
                or 5
                or 12
                or 14
                or 17
                or 18
                or 19)
            {
                carInfoSb.Append(Environment.NewLine);
                carInfoSb.Append(L.Text["替代号:"] + Environment.NewLine);
                // The card's own ReplaceNo is printed first, then the latest number from the
                // server. Both are shown so the two can be compared by eye.
                carInfoSb.Append(Space2 + cardInfo.ReplaceNo + Environment.NewLine);
                carInfoSb.Append(L.Text["最新顶替号:"] + Environment.NewLine);
                // CurrCardTypeCode is forced non-null and cast to byte. This step is reached only
                // after the type check above has matched a value, so the value is present and fits
                // in a byte.
                var boardResult = await httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo",
                    new GetReplaceNoDto((byte)clientVar.CurrCardTypeCode!.Value, false, RoomName));
                // When the server call fails, the latest number shows as unknown and no replaced
                // check is made, so a replaced card is not flagged.
                if (boardResult.Succeeded)
                {
                    carInfoSb.Append(Space2 + boardResult.Data + Environment.NewLine);
                    // A card whose replace number is lower than the server's latest has been
                    // superseded. For example, a card holding 3 when the server returns 5 is
                    // reported as replaced. Equal numbers are not flagged.
                    if (boardResult.Data > cardInfo.ReplaceNo)
                    {
                        carInfoSb.Append(L.Text["此卡已被顶替"] + Environment.NewLine);
                    }
                }
                else
                {
                    carInfoSb.Append(Space2 + L.Text["未知"] + Environment.NewLine);
                }
            }

            // 卡片状态
            if (dto?.State == 2)
            {
                // This lost line comes from the server state and is added for every type. For
                // guest cards it comes in addition to the state line already written in their
                // section.
                carInfoSb.Append(L.Text["此卡已被挂失"] + Environment.NewLine);
            }
            // Authorization cards do not show the encryption mode, and every other type appends it
            // at the end.
            if (clientVar.CurrCardTypeCode != 0)
            {
                carInfoSb.Append(CardEncryptMode + Environment.NewLine);
            }

            // The text is published only once it is complete, so the bound view never shows a
            // half-built text. Early returns above leave an error message in red instead.
            CardInfo = carInfoSb.ToString();
            // Black replaces any red, blue or green left by an earlier status or error, so the
            // finished text always shows in the normal colour.
            CardInfoForeground = "Black";
        }

        /// <summary>
        /// 读取锁设置卡信息
        /// </summary>
        /// <param name="currCardInfo"></param>
        /// <returns></returns>
        public string ReadLockSettingCardInfo(CARD_INFO? currCardInfo)
        {
            // With no card info this returns an empty string, and the caller appends nothing.
            if (currCardInfo == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            var cardInfo = currCardInfo.Value;

            // Bit 18 takes precedence over every other setting flag. The else-if chain that
            // follows reports only the first set bit in this order, so a card with several bits
            // set shows a single function.
            if ((cardInfo.iCardFlags & (1 << 18)) == (1 << 18))
            {
                // An iForbidCardType of 128 or more means the lock is sealed and only one card
                // type may open it. That type is the value minus 128, so 131 allows type 3. Values
                // below 128 name a single type that is forbidden.
                if (cardInfo.iForbidCardType >= 128)
                {
                    var allowCardTypeCode = (cardInfo.iForbidCardType - 128);

                    sb.Append(L.Text["设置功能:封门锁"] + Environment.NewLine);
                    sb.Append(Space2 + L.Text["允许开锁的卡片类型:"] + Environment.NewLine);
                    // Names come from forbidCardTypes, which is separate from the cardTypes list
                    // used for the type line. A code missing there shows as an unknown card type
                    // rather than failing.
                    var cardType = forbidCardTypes.Items.FirstOrDefault(c => c.TypeCode == allowCardTypeCode);
                    if (cardType == null)
                    {
                        sb.Append(Space4 + L.Text["未知类型卡片"] + ":" + L.Text["可开锁"] + Environment.NewLine);
                    }
                    else
                    {
                        sb.Append(Space4 + cardType.TypeName + ":" + L.Text["可开锁"] + Environment.NewLine);
                    }
                }
                else
                {
                    var forbidCardTypeCode = cardInfo.iForbidCardType;
                    sb.Append(L.Text["设置功能:封卡片"] + Environment.NewLine);
                    sb.Append(Space2 + L.Text["禁止开锁的卡片类型:"] + Environment.NewLine);

                    var cardType = forbidCardTypes.Items.FirstOrDefault(c => c.TypeCode == forbidCardTypeCode);
                    if (cardType == null)
                    {
                        sb.Append(Space4 + L.Text["未知类型卡片"] + ":" + L.Text["不可开锁"] + Environment.NewLine);
                    }
                    else
                    {
                        sb.Append(Space4 + cardType.TypeName + ":" + L.Text["不可开锁"] + Environment.NewLine);
                    }
                }
                // The unseal time is shown for both the seal-door and the seal-card branch,
                // converted from cForbidDateTime with ToDateTime.
                sb.Append(Space2 + L.Text["解封时间:"] + Environment.NewLine);
                sb.Append(Space4 + cardInfo.cForbidDateTime.ToDateTime().ToString() + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 5)) == (1 << 5)) // 禁止假锁报警
            {
                // Example: flags with bits 5 and 9 set show only the false-lock alarm line,
                // because bit 5 is tested earlier in the chain than bit 9.
                sb.Append(L.Text["设置功能:禁止假锁报警"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 4)) == (1 << 4)) // 会议门(通道模式)
            {
                sb.Append(L.Text["设置功能:会议门(通道模式)"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 17)) == (1 << 17)) // 清空门锁信息
            {
                sb.Append(L.Text["设置功能:清空门锁信息"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 19)) == (1 << 19)) // 设置指定区域
            {
                sb.Append(L.Text["设置功能:设置指定区域"] + Environment.NewLine);
                sb.Append(Space2 + L.Text["区域号:"] + Environment.NewLine);
                // The area setting reads the whole cAreaList as a single code with ToInt(0),
                // unlike the '.'-separated lists in ShowCardInfo. When no area matches, the raw
                // cAreaList text is shown instead of a name.
                var areaCode = cardInfo.cAreaList.ToInt(0);
                var areaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode);
                if (areaInfo != null)
                {
                    sb.Append(Space4 + areaInfo.AreaName + Environment.NewLine);
                }
                else
                {
                    sb.Append(Space4 + cardInfo.cAreaList + Environment.NewLine);
                }
            }
            else if ((cardInfo.iCardFlags & (1 << 21)) == (1 << 21)) // 设置所有区域
            {
                sb.Append(L.Text["设置功能:设置所有区域"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 20)) == (1 << 20)) // 清除指定区域
            {
                sb.Append(L.Text["设置功能:清除指定区域"] + Environment.NewLine);
                sb.Append(Space2 + L.Text["区域号:"] + Environment.NewLine);
                // The clear-area branch uses the same single-code lookup and raw-text fallback as
                // the set-area branch.
                var areaCode = cardInfo.cAreaList.ToInt(0);
                var areaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == areaCode);
                if (areaInfo != null)
                {
                    sb.Append(Space4 + areaInfo.AreaName + Environment.NewLine);
                }
                else
                {
                    sb.Append(Space4 + cardInfo.cAreaList + Environment.NewLine);
                }
            }
            else if ((cardInfo.iCardFlags & (1 << 22)) == (1 << 22)) // 清除所有区域
            {
                sb.Append(L.Text["设置功能:清除所有区域"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 9)) == (1 << 9)) // 所有卡片可开反锁
            {
                sb.Append(L.Text["设置功能:所有卡片可开反锁"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 10)) == (1 << 10)) // 取消开关门的音乐声
            {
                sb.Append(L.Text["设置功能:取消开关门的音乐声"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 8)) == (1 << 8)) // 压把手立即上锁
            {
                sb.Append(L.Text["设置功能:压把手立即上锁"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 12)) == (1 << 12)) // 切换反锁闪灯提示
            {
                sb.Append(L.Text["设置功能:切换反锁闪灯提示"] + Environment.NewLine);
            }
            else if ((cardInfo.iCardFlags & (1 << 23)) == (1 << 23)) // 设置通道开启时间
            {
                // Only this branch shows the three time slots, which here are the passage opening
                // times set on the lock.
                sb.Append(L.Text["设置功能:设置通道开启时间"] + Environment.NewLine);
                sb.Append(Space2 + L.Text["时段1:"] + Environment.NewLine);
                sb.Append(Space4 + cardInfo.StartTime1 + "~" + cardInfo.EndTime1 + Environment.NewLine);
                sb.Append(Space2 + L.Text["时段2:"] + Environment.NewLine);
                sb.Append(Space4 + cardInfo.StartTime2 + "~" + cardInfo.EndTime2 + Environment.NewLine);
                sb.Append(Space2 + L.Text["时段3:"] + Environment.NewLine);
                sb.Append(Space4 + cardInfo.StartTime3 + "~" + cardInfo.EndTime3 + Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 读取参数设置卡信息
        /// </summary>
        /// <returns></returns>
        public string ReadParaSettingCardInfo()
        {
            // LS_GetCardInformationX fills passwd, created with room for 200 characters, and
            // returns nullable card info. The settings below are decoded from the text left in
            // passwd.
            var passwd = new StringBuilder(200);
            var res = readerService.LS_GetCardInformationX(passwd, 1720210858);

            // If the second read fails or does not report card type 23, this returns an empty
            // string, and the parameter section is then left out of the display.
            if (!res.HasValue || res.Value.CardType != 23)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // settingInfo and para start as default structs. Both branches below replace
            // settingInfo from the bytes and assign all six mask bytes.
            var settingInfo = new SYS_PARA_SETTING();
            var para = new MASK_T();

            // The password text is padded with zeros to 200 bytes, so the slices and fixed indexes
            // below cannot run past the end when the reader returns less.
            var bytes = passwd.ToString().ToBytes().PadRight(200, 0);

            if (clientVar.ReaderType == ReaderType.SerialComm_1)
            {
                // Serial readers place the settings struct at offset 7 and spread the masks over
                // bytes 23–25, 4, 5 and 22. Other readers place the struct at offset 4 and the
                // masks at bytes 23–28. The buffer is padded to 200 bytes, so each of these
                // indexes stays in range.
                settingInfo = bytes[7..(7 + Marshal.SizeOf(settingInfo))].ToStruct<SYS_PARA_SETTING>();

                para.msk1 = bytes[23];
                para.msk2 = bytes[24];
                para.msk3 = bytes[25];
                para.msk4 = bytes[4];
                para.msk5 = bytes[5];
                para.msk6 = bytes[22];
            }
            else
            {
                // Example: if Marshal.SizeOf reports n bytes for SYS_PARA_SETTING, bytes 4 through
                // 3 + n are turned into the struct. The serial branch uses 7 through 6 + n.
                settingInfo = bytes[4..(4 + Marshal.SizeOf(settingInfo))].ToStruct<SYS_PARA_SETTING>();
                para.msk1 = bytes[23];
                para.msk2 = bytes[24];
                para.msk3 = bytes[25];
                para.msk4 = bytes[26];
                para.msk5 = bytes[27];
                para.msk6 = bytes[28];
            }

            sb.Append(L.Text["马达方向"] + " : ");
            // Each mask bit decides whether the card changes that setting at all. When the bit is
            // clear, the setting shows as unchanged whatever the struct bit holds.
            if ((para.msk1 & (1 << 2)) == (1 << 2))
            {
                // msk1 bits 2, 3, 4 and 7 pair with the same bits in settingInfo.BY1. For the
                // motor, a struct bit of 0 means forward and any other value means reverse.
                if (settingInfo.BY1.b2 == 0)
                {
                    sb.Append(L.Text["正向"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["反向"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["禁止刷卡闪红灯"] + " : ");
            if ((para.msk1 & (1 << 3)) == (1 << 3))
            {
                // For every yes or no setting, a struct bit of 0 shows no and any other value
                // shows yes, once the matching mask bit is set.
                if (settingInfo.BY1.b3 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["禁止反锁提示"] + " : ");
            if ((para.msk1 & (1 << 4)) == (1 << 4))
            {
                if (settingInfo.BY1.b4 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["禁止斜舌假锁报警"] + " : ");
            if ((para.msk1 & (1 << 7)) == (1 << 7))
            {
                if (settingInfo.BY1.b7 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["保存刷卡记录"] + " : ");
            // msk2 bits 5 and 6 pair with BY2 bits 5 and 6, which control saving card records and
            // low-power card detection.
            if ((para.msk2 & (1 << 5)) == (1 << 5))
            {
                if (settingInfo.BY2.b5 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["启用低功耗检卡"] + " : ");
            if ((para.msk2 & (1 << 6)) == (1 << 6))
            {
                if (settingInfo.BY2.b6 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["保存内把手开门记录"] + " : ");
            // msk3 bits 1 and 3 pair with BY3 bits 1 and 3. msk4, msk5 and msk6 are assigned above
            // but no line reads them.
            if ((para.msk3 & (1 << 1)) == (1 << 1))
            {
                if (settingInfo.BY3.b1 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            sb.Append(L.Text["禁止钥匙初始化"] + " : ");
            if ((para.msk3 & (1 << 3)) == (1 << 3))
            {
                if (settingInfo.BY3.b3 == 0)
                {
                    sb.Append(L.Text["否"] + Environment.NewLine);
                }
                else
                {
                    sb.Append(L.Text["是"] + Environment.NewLine);
                }
            }
            else
            {
                sb.Append(L.Text["不更改"] + Environment.NewLine);
            }

            // The result always has eight lines, one for each setting, and each ends with a
            // newline, whichever mask bits are set.
            return sb.ToString();
        }

        /// <summary>
        /// Values shown as "N/A" are drawn in gray and real values in black.
        /// </summary>
        partial void OnCardTypeChanged(string? oldValue, string? newValue)
        {
            // The hook reads the property, which already holds the new value when the generated
            // setter calls it. Only the literal "N/A" is gray, and any other text, including an
            // empty string, is black.
            if (CardType == "N/A")
            {
                CardTypeForeground = "DarkGray";
            }
            else
            {
                CardTypeForeground = "Black";
            }
        }

        /// <summary>
        /// An "N/A" code also clears the encryption mode, so no stale mode remains after the card
        /// is removed.
        /// </summary>
        partial void OnCardCodeChanged(string? oldValue, string? newValue)
        {
            if (CardCode == "N/A")
            {
                CardCodeForeground = "DarkGray";
                CardEncryptMode = "";
            }
            else
            {
                CardCodeForeground = "Black";
            }
        }

        /// <summary>
        /// This follows the same rule as the card type: the literal "N/A" is gray and any other
        /// user name is black.
        /// </summary>
        partial void OnUserNameChanged(string? oldValue, string? newValue)
        {
            if (UserName == "N/A")
            {
                UserNameForeground = "DarkGray";
            }
            else
            {
                UserNameForeground = "Black";
            }
        }

        partial void OnRoomNameChanged(string? oldValue, string? newValue)
        {
            // This follows the same rule for the room name. RoomName is also passed to the
            // replacement-number lookup, so "N/A" can be sent there as the room.
            if (RoomName == "N/A")
            {
                RoomNameForeground = "DarkGray";
            }
            else
            {
                RoomNameForeground = "Black";
            }
        }
    }
}
