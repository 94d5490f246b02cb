/*
 * Runs the desktop client's top menu bar. Each menu entry is bound to a generated command that
 * opens a modal area (system management, room settings, special cards, lost cards, queries and
 * reports, data management or consume service) already switched to a given tab. Each optional
 * entry also has a Visibility property bound to it. On Loaded the system configuration is fetched
 * once into _systemConfig, and InitMenu turns its nullable flags into Visible or Collapsed. Two
 * messenger subscriptions rerun that mapping when the system configuration or the card reader
 * changes. Consume-service visibility is decided apart from the rest, after an asynchronous
 * reader-module query.
 */
namespace ObdaNo.Shared.ViewModels.Mains.Tops
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;

    using ObdaNo.Domain.Shared;
    using ObdaNo.Shared.Jobs;
    using ObdaNo.Shared.Messages;
    using ObdaNo.Shared.Services;
    using ObdaNo.Shared.ViewModels.ConsumeService;
    using ObdaNo.Shared.ViewModels.DataManager;
    using ObdaNo.Shared.ViewModels.LostCardOrCancel;
    using ObdaNo.Shared.ViewModels.MakeSpecialCard;
    using ObdaNo.Shared.ViewModels.QueryReport;
    using ObdaNo.Shared.ViewModels.RoomSetting;
    using ObdaNo.Shared.ViewModels.SysManagement;
    using ObdaNo.Shared.Views.ConsumeService;
    using ObdaNo.Shared.Views.DataManager;
    using ObdaNo.Shared.Views.LostCardOrCancel;
    using ObdaNo.Shared.Views.MakeSpecialCard;
    using ObdaNo.Shared.Views.QueryReport;
    using ObdaNo.Shared.Views.RoomSetting;
    using ObdaNo.Shared.Views.SysManagement;

    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.DependencyInjection;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    using Furion.Schedule;

    public partial class TopV2ViewModel(HttpClient httpClient,
                                        UserConfigService userConfigService,
                                        SystemConfigService systemConfigService,
                                        ISchedulerFactory schedulerFactory,
                                        AutoUpdatorService autoUpdatorService,
                                        CheckUpdateJob checkUpdateJob,
                                        SysPowerServices sysPowerServices,
                                        CheckRewriterService checkRewriterService,
                                        ClientVar clientVar) : TopViewModel(httpClient,
                                                                            userConfigService,
                                                                            schedulerFactory,
                                                                            autoUpdatorService,
                                                                            checkUpdateJob,
                                                                            sysPowerServices,
                                                                            clientVar)
    {
        #region Injected

        /// <summary>
        /// Kept only in this class and not passed to TopViewModel; Loaded reads the configuration
        /// through it once.
        /// </summary>
        private readonly SystemConfigService systemConfigService = systemConfigService;

        /// <summary>
        /// Queried by HandleReaderChange before the consume flag is read from _clientVar.
        /// </summary>
        private readonly CheckRewriterService checkRewriterService = checkRewriterService;

        /// <summary>
        /// The same parameter is also forwarded to TopViewModel; this field holds its own reference
        /// so HandleReaderChange can cast it to Infrastructure.Shared.Models.ClientVar and read
        /// EnableConsume.
        /// </summary>
        private readonly ClientVar _clientVar = clientVar;

        #endregion

        #region Field

        /// <summary>
        /// Null until Loaded has awaited GetConfigAsync. InitMenu dereferences it, so neither
        /// InitMenu nor HandleSystemConfigChange may run before that.
        /// </summary>
        private SystemConfig _systemConfig;

        #endregion

        #region Property

        /// <summary>
        /// Each [ObservableProperty] field generates a public PascalCase property that raises
        /// PropertyChanged, which the menu binds to. Fields without an initializer start as
        /// Visibility.Visible, the enum's default value, and stay so until InitMenu runs.
        /// </summary>
        [ObservableProperty] private Visibility lmsInterfaceViewVisibility = Visibility.Collapsed;

        [ObservableProperty] private Visibility cuxCustomerTypeViewVisibility = Visibility.Visible;

        [ObservableProperty] private Visibility lanEditorViewVisibility;

        [ObservableProperty] private Visibility paperTypeViewVisibility = Visibility.Collapsed;

        [ObservableProperty] private Visibility buildingLayerViewVisibility;

        [ObservableProperty] private Visibility backupCardVisibility;

        [ObservableProperty] private Visibility emergencyCardVisibility;

        [ObservableProperty] private Visibility mutiDoorCardVisibility;

        [ObservableProperty] private Visibility netLockCardVisibility;

        /// <summary>
        /// Named without the Visibility suffix, but it is the same kind of menu-item switch as the
        /// others, set from the matching EnableQry flag.
        /// </summary>
        [ObservableProperty] private Visibility enableQryOughtToOut;

        [ObservableProperty] private Visibility enableQryOutWithoutCard;

        [ObservableProperty] private Visibility enableQryOperatorReport;

        [ObservableProperty] private Visibility enablePMSOrder;

        /// <summary>
        /// Stays Collapsed until HandleReaderChange's reader query completes and the client
        /// variables report consume as enabled.
        /// </summary>
        [ObservableProperty] private Visibility consumeServiceVisibility = Visibility.Collapsed;

        [ObservableProperty] private Visibility canCuxConsumeType;

        #endregion

        /// <summary>
        /// Order matters here: configuration, then the menu mapping, then the subscriptions, then
        /// the base load.
        /// </summary>
        public override async Task Loaded(object sender, EventArgs e)
        {
            // Awaited first because InitMenu reads _systemConfig straight away.
            _systemConfig = await systemConfigService.GetConfigAsync();
            InitMenu();
            // Subscribing after InitMenu means a change message cannot rerun InitMenu while
            // _systemConfig is still null. The recipient is View, not this view model, so View is
            // what each handler gets as its first argument. WeakReferenceMessenger throws if the
            // same recipient registers twice for one message type, so Loaded must not run twice on
            // one View.
            WeakReferenceMessenger.Default.Register<ReaderChangeMessage>(View, HandleReaderChange);
            WeakReferenceMessenger.Default.Register<SystemConfigChangeMessage>(View, HandleSystemConfigChange);
            // Base loading runs last, after this class's menu state is in place.
            await base.Loaded(sender, e);
        }

        /// <summary>
        /// Adds nothing to the base teardown. WeakReferenceMessenger references View only weakly,
        /// so the subscriptions made in Loaded do not keep it alive.
        /// </summary>
        public override Task Closed(object sender, EventArgs e)
        {
            return base.Closed(sender, e);
        }

        #region Private

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenu()
        {
            // Four entries ignore the configuration: the interface entry, paper-type entry and
            // backup card are always collapsed, and the customer-type entry is always shown.
            LmsInterfaceViewVisibility = Visibility.Collapsed;
            CuxCustomerTypeViewVisibility = Visibility.Visible;
            // ?? binds tighter than ?:, so each condition is (flag ?? false), and a null flag
            // counts as off. For example, EnableMutiLan = null gives Collapsed, false gives
            // Collapsed, and true gives Visible.
            LanEditorViewVisibility = _systemConfig.EnableMutiLan ?? false ? Visibility.Visible : Visibility.Collapsed;
            PaperTypeViewVisibility = Visibility.Collapsed;
            BuildingLayerViewVisibility =
                _systemConfig.UseFloorTable ?? false ? Visibility.Visible : Visibility.Collapsed;
            BackupCardVisibility = Visibility.Collapsed;
            EmergencyCardVisibility =
                _systemConfig.EnableNecCard ?? false ? Visibility.Visible : Visibility.Collapsed;
            MutiDoorCardVisibility =
                _systemConfig.System_CanMakeMutiDoorCard ?? false ? Visibility.Visible : Visibility.Collapsed;
            NetLockCardVisibility =
                _systemConfig.System_EnableNetLock ?? false ? Visibility.Visible : Visibility.Collapsed;
            EnableQryOughtToOut = _systemConfig.EnableQryOughtToOut ?? false ? Visibility.Visible : Visibility.Collapsed;
            EnableQryOutWithoutCard =
                _systemConfig.EnableQryOutWithoutCard ?? false ? Visibility.Visible : Visibility.Collapsed;
            EnableQryOperatorReport =
                _systemConfig.EnableQryOperatorReport ?? false ? Visibility.Visible : Visibility.Collapsed;
            EnablePMSOrder = _systemConfig.System_EnablePMSOrder ?? false ? Visibility.Visible : Visibility.Collapsed;
            // HandleReaderChange is async void and is started here without waiting. It runs
            // synchronously up to its first await, then InitMenu goes on to set CanCuxConsumeType.
            // ConsumeServiceVisibility is written later, when the reader query completes. Passing
            // null for both arguments works because the handler reads neither.
            HandleReaderChange(null, null);
            CanCuxConsumeType = _systemConfig.System_CanCuxConsumeType ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Reruns the whole mapping, including a new reader query, from the object held in
        /// _systemConfig; nothing in the message is read.
        /// </summary>
        private void HandleSystemConfigChange(object recipient, SystemConfigChangeMessage message)
        {
            InitMenu();
        }

        /// <summary>
        /// As async void, no caller can await it or observe its exceptions. The catch turns any
        /// failure into a collapsed consume menu, whether it comes from the reader query or from
        /// the ClientVar cast.
        /// </summary>
        private async void HandleReaderChange(object recipient, ReaderChangeMessage message)
        {
            try
            {
                // EnableConsume is read only after the reader module query finishes, and a null
                // EnableConsume counts as off.
                await checkRewriterService.GetReaderEnableModule();
                ConsumeServiceVisibility = ((Infrastructure.Shared.Models.ClientVar)_clientVar).EnableConsume ?? false
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Any exception, for example an InvalidCastException if _clientVar is not the
                // Infrastructure type, hides the consume menu rather than propagating.
                ConsumeServiceVisibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Click

        #region 系统管理

        /// <summary>
        /// 打开系统管理页面
        /// </summary>
        /// <param name="selectedIndex"></param>
        private void OpenSysManagementView(int selectedIndex)
        {
            // Every menu area follows the same three steps. First, resolve the view from the Ioc
            // container; GetRequiredService throws if the view is not registered. Next, set the
            // target tab on its view model through AS<T>(). Last, call ShowDialog with the parent
            // window as owner. The tab is set before ShowDialog is called so the dialog opens on
            // it.
            var sysManagementView = Ioc.Default.GetRequiredService<SysManagementView>();
            sysManagementView.ViewModel
                .AS<SysManagementViewModel>()
                .SelectedIndex = selectedIndex;
            // View.ParentView is cast to Window, so it must be one or the cast throws
            // InvalidCastException.
            sysManagementView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 系统设定
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void SystemSetView() => OpenSysManagementView(0);

        /// <summary>
        /// 注册读卡器
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void RegCardReaderView() => OpenSysManagementView(1);

        /// <summary>
        /// 卡片授权
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void AuthorizationCardView() => OpenSysManagementView(2);

        /// <summary>
        /// 飯店員工
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void EmployeesView() => OpenSysManagementView(3);

        /// <summary>
        /// 卡片類型
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void PaperTypeView() => OpenSysManagementView(4);

        /// <summary>
        /// 语言编辑器
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void LanEditorView() => OpenSysManagementView(5);

        /// <summary>
        /// 介接接口机
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void LmsInterfaceView() => OpenSysManagementView(6);

        /// <summary>
        /// 住客類型
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CustomerTypeView() => OpenSysManagementView(7);

        #endregion

        #region 房态管理

        /// <summary>
        /// 打开房态设置页面
        /// </summary>
        private void OpenRoomSettingView(int selectedIndex)
        {
            // Same three steps as OpenSysManagementView. The commands below pass indices 0 to 4,
            // for room type, building, floor, area and room info in that order.
            var roomSettingView = Ioc.Default.GetRequiredService<RoomSettingView>();
            roomSettingView.ViewModel
                .AS<RoomSettingViewModel>()
                .SelectedIndex = selectedIndex;
            roomSettingView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 房型設置
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void RoomTypeView() => OpenRoomSettingView(0);

        /// <summary>
        /// 棟座設置
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void BuildingView() => OpenRoomSettingView(1);

        /// <summary>
        /// 樓層設置
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void BuildingLayerView() => OpenRoomSettingView(2);

        /// <summary>
        /// 區域信息
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void AreaInfoView() => OpenRoomSettingView(3);

        /// <summary>
        /// 房間信息設置
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void RoomInfoView() => OpenRoomSettingView(4);

        #endregion

        #region 工程卡制

        /// <summary>
        /// 打开特殊卡片制作页面
        /// </summary>
        private void OpenMakeSpecialCardView(int selectedIndex0 = 0,
                                             int? selectedIndex1 = null,
                                             int? selectedIndex2 = null)
        {
            // The special-card dialog uses a two-level selection: SelectedIndex0 picks the outer
            // group, and SelectedIndex1 or SelectedIndex2 picks the entry inside it. Commands
            // using Section1 leave SelectedIndex0 at its default of 0, and commands using Section2
            // pass 1.
            var roomSettingView = Ioc.Default.GetRequiredService<MakeSpecialCardView>();
            roomSettingView.ViewModel
                .AS<MakeSpecialCardViewModel>()
                .SelectedIndex0 = selectedIndex0;
            // A null index leaves the view model's current value untouched. For example,
            // DataCardView passes (1, null, DataCard), which sets SelectedIndex0 to 1, keeps
            // SelectedIndex1 as it was and sets SelectedIndex2 to (int)Section2.DataCard.
            if (selectedIndex1.HasValue)
                roomSettingView.ViewModel
                    .AS<MakeSpecialCardViewModel>()
                    .SelectedIndex1 = selectedIndex1.Value;
            if (selectedIndex2.HasValue)
                roomSettingView.ViewModel
                    .AS<MakeSpecialCardViewModel>()
                    .SelectedIndex2 = selectedIndex2.Value;
            // Shown only after every supplied index has been written.
            roomSettingView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 主卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void MasterCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.MasterCard);

        /// <summary>
        /// 緊急卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void EmergencyCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.EmergencyCard);

        /// <summary>
        /// 棟座卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void BuildingCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.BuildingCard);

        /// <summary>
        /// 樓層卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void LayerCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.LayerCard);

        /// <summary>
        /// 多門卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void MutiDoorCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.MutiDoorCard);

        /// <summary>
        /// 備用卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void BackupCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.BackupCard);

        /// <summary>
        /// 電梯卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ElevatorCardView() =>
            OpenMakeSpecialCardView(selectedIndex1: (int)MakeSpecialCardViewModel.Section1.ElevatorCard);

        /// <summary>
        /// 數據卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void DataCardView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.DataCard);

        /// <summary>
        /// 校時卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void AdjustTimeCardView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.AdjustTimeCard);

        /// <summary>
        /// 清房設置
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ClearRoomSetView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.ClearRoomSet);

        /// <summary>
        /// 退房卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CheckOutCardView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.CheckOutCard);

        /// <summary>
        /// 设定锁
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void LockSettingView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.LockSetting);

        /// <summary>
        /// 设定区域
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void AreaSetView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.AreaSet);

        /// <summary>
        /// 取消区域
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CancelAreaView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.CancelArea);

        /// <summary>
        /// 设置通讯锁
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void NetworkView() =>
            OpenMakeSpecialCardView(1, selectedIndex2: (int)MakeSpecialCardViewModel.Section2.Network);

        #endregion

        #region 让挂失换卡

        /// <summary>
        /// 打开让挂失换卡页面
        /// </summary>
        private void OpenLostCardOrCancelView(int selectedIndex)
        {
            // Takes a single index, the LostCardOrCancelViewModel.Section value cast to int, which
            // becomes the view model's SelectedIndex unchanged.
            var lostCardOrCancelView = Ioc.Default.GetRequiredService<LostCardOrCancelView>();
            lostCardOrCancelView.ViewModel
                .AS<LostCardOrCancelViewModel>().SelectedIndex = selectedIndex;
            // Owner is the parent window, so the same Window cast rule applies as in the other
            // helpers.
            lostCardOrCancelView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 让挂失
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void LostCardView() =>
            OpenLostCardOrCancelView((int)LostCardOrCancelViewModel.Section.Lost);

        /// <summary>
        /// 告挂失
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CancelLostCardView() =>
            OpenLostCardOrCancelView((int)LostCardOrCancelViewModel.Section.CancelLost);

        #endregion

        #region 查询/报表

        /// <summary>
        /// 打开文件查询/报表页面
        /// </summary>
        private void OpenQueryReportView(int selectedIndex0 = 0,
                                         int? selectedIndex1 = null,
                                         int? selectedIndex2 = null)
        {
            // Works like OpenMakeSpecialCardView. Section1 reports use SelectedIndex0 = 0 with
            // SelectedIndex1, and Section2 reports use SelectedIndex0 = 1 with SelectedIndex2. For
            // example, OperatorReportView gives (1, null, OperatorReport).
            var queryReportView = Ioc.Default.GetRequiredService<QueryReportView>();
            queryReportView.ViewModel
                .AS<QueryReportViewModel>()
                .SelectedIndex0 = selectedIndex0;
            // An index left null is not written, so the view model keeps its previous or default
            // value for that level.
            if (selectedIndex1.HasValue)
                queryReportView.ViewModel
                    .AS<QueryReportViewModel>()
                    .SelectedIndex1 = selectedIndex1.Value;
            if (selectedIndex2.HasValue)
                queryReportView.ViewModel
                    .AS<QueryReportViewModel>()
                    .SelectedIndex2 = selectedIndex2.Value;
            // Shown only after all supplied indices are set.
            queryReportView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 入住帳單查詢
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CheckInBillInfoView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.CheckInBillInfo);

        /// <summary>
        /// 帳單查詢
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void BillInfoView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.BillInfo);

        /// <summary>
        /// 開卡記錄查詢
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void MakeCardRecordView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.MakeCardRecord);

        /// <summary>
        /// 開多門卡記錄查詢
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void MakeMutiDoorCardRecordView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.MakeMutiDoorCardRecord);

        /// <summary>
        /// 開門記錄查詢
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void OpenLockRecordView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.OpenLockRecord);

        /// <summary>
        /// 提前警示長期住
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void EarlyWarningLongRentingView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.EarlyWarningLongRenting);

        /// <summary>
        /// 系统日志
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void SysLogView() =>
            OpenQueryReportView(selectedIndex1: (int)QueryReportViewModel.Section1.SysLog);

        /// <summary>
        /// 卡片資料
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CardInfoView() =>
            OpenQueryReportView(1, selectedIndex2: (int)QueryReportViewModel.Section2.CardInfo);

        /// <summary>
        /// 應退房探訪（离店前请访客、客人应退房）
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void OughtCheckOutView() =>
            OpenQueryReportView(1, selectedIndex2: (int)QueryReportViewModel.Section2.OughtCheckOut);

        /// <summary>
        /// 查询未退房就离店客人卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void WithoutCardCheckOutView() =>
            OpenQueryReportView(1, selectedIndex2: (int)QueryReportViewModel.Section2.WithoutCardCheckOut);

        /// <summary>
        /// 操作员报表
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void OperatorReportView() =>
            OpenQueryReportView(1, selectedIndex2: (int)QueryReportViewModel.Section2.OperatorReport);

        /// <summary>
        /// 查询PMS制卡记录
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void PMSOrderView() =>
            OpenQueryReportView(1, selectedIndex2: (int)QueryReportViewModel.Section2.PMSOrder);

        #endregion

        #region 数据管理

        /// <summary>
        /// 打开数据管理页面
        /// </summary>
        private void OpenDataManagerView(int selectedIndex)
        {
            // The commands below pass literal indices 0, 1 and 2 for backup, restore and cloud
            // backup; no enum is involved.
            var dataManagerView = Ioc.Default.GetRequiredService<DataManagerView>();
            dataManagerView.ViewModel
                .AS<DataManagerViewModel>()
                .SelectedIndex = selectedIndex;
            // Owner is again the parent window, cast to Window.
            dataManagerView.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 数据库备份
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void DatabasesBackupView() => OpenDataManagerView(0);

        /// <summary>
        /// 数据库恢复
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void DatabasesRestoreView() => OpenDataManagerView(1);

        /// <summary>
        /// 云备份
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void CloudBackupView() => OpenDataManagerView(2);

        #endregion

        #region 消费服务

        /// <summary>
        /// 打开消费服务页面
        /// </summary>
        private void OpenConsumeServiceView(int selectedIndex)
        {
            // Opens on tab 0 to 3: consume type, registration, history or modification. This
            // method does not check ConsumeServiceVisibility; that property only controls whether
            // the menu entry is shown, so the command runs whenever it is invoked.
            var consumeServiceView = Ioc.Default.GetRequiredService<ConsumeServiceView>();
            consumeServiceView.ViewModel
                .AS<ConsumeServiceViewModel>()
                .SelectedIndex = selectedIndex;
            // As in the other helpers, View.ParentView must be a Window for this cast to succeed.
            consumeServiceView.ShowDialog((Window)View.ParentView);
        }
        
        /// <summary>
        /// 消費類別
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ConsumeTypeView() => OpenConsumeServiceView(0);
        
        /// <summary>
        /// 消費登錄
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ConsumeRegisterView() => OpenConsumeServiceView(1);
        
        /// <summary>
        /// 消費歷史
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ConsumeHistoryView() => OpenConsumeServiceView(2);
        
        /// <summary>
        /// 消費異動
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private void ConsumeModifyView() => OpenConsumeServiceView(3);

        #endregion
        
        #endregion
    }
}
