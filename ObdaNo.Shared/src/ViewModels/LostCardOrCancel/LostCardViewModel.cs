/*
 * Runs a WPF screen that issues lost-card cards. Once the user passes a permission check, it loads
 * a card-type filter and a list of cards reported lost, and it queries again whenever the type,
 * holder or room filter changes. Selecting a row copies its card code into LostCardNo. MakeCard
 * checks that code, resolves it to a lost-card record, writes a card through the reader service in
 * a retry loop, saves a make-card record and reloads the list. Loaded must set _systemConfig
 * before ReadPage or the guest-card checks run, because both read it without a null check.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.CardStates;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.Views.LostCardOrCancel;
using Furion;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Controls;
using MessageBox = System.Windows.Forms.MessageBox;
using Domain.Model;
using Domain.Shared;

namespace ObdaNo.Shared.ViewModels.LostCardOrCancel;

/// <summary>
/// 挂失卡视图模型类。
/// </summary>
public partial class LostCardViewModel : UserControlViewModelBase
{
    /// <summary>
    /// HTTP 客户端，用于与后端 API 通信。
    /// </summary>
    private readonly HttpClient httpClient;

    /// <summary>
    /// 系统权限服务，用于检查用户权限。
    /// </summary>
    private readonly SysPowerServices sysPowerServices;

    /// <summary>
    /// 系统配置服务，用于获取系统配置信息。
    /// </summary>
    private readonly SystemConfigService systemConfigService;

    /// <summary>
    /// 卡类型常量服务，用于获取卡类型信息。
    /// </summary>
    private readonly ObdaNo.Domain.Shared.CardType cardType;

    /// <summary>
    /// 检查重写服务，用于预处理制卡操作。
    /// </summary>
    private readonly CheckRewriterService checkRewriterService;

    /// <summary>
    /// 读卡器服务，用于与门禁卡读卡器进行通信。
    /// </summary>
    private readonly ReaderService readerService;

    /// <summary>
    /// 全局客户端变量，用于存储当前登录用户信息。
    /// </summary>
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar;

    /// <summary>
    /// 可选择的钥匙卡类型集合。
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<SysType> KeyCardTypes { get; set; } = [];

    /// <summary>
    /// 当前选中的钥匙卡类型。
    /// </summary>
    [ObservableProperty]
    public partial SysType? SelectedKeyCardType { get; set; }

    /// <summary>
    /// 钥匙卡持有人姓名，用于按持有人名称过滤挂失卡。
    /// </summary>
    [ObservableProperty]
    public partial string? KeyCardHolder { get; set; }

    /// <summary>
    /// 房间名称，用于按房间名称过滤挂失卡。
    /// </summary>
    [ObservableProperty]
    public partial string? RoomName { get; set; }

    /// <summary>
    /// 挂失卡列表集合。
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<LostCardInfoDto> LostCards { get; set; } = [];

    /// <summary>
    /// 当前选中的挂失卡记录。
    /// </summary>
    [ObservableProperty]
    public partial LostCardInfoDto? SelectedLostCard { get; set; }

    /// <summary>
    /// 空数据模板的可见性，当 LostCards 为空时显示。
    /// </summary>
    [ObservableProperty]
    public partial Visibility EmptyDataTemplateVisibility { get; set; } = Visibility.Visible;

    /// <summary>
    /// 挂失卡号，用于输入或显示要挂失的卡号。
    /// </summary>
    [ObservableProperty]
    public partial string? LostCardNo { get; set; }

    /// <summary>
    /// 系统配置实体，存储系统配置信息。
    /// </summary>
    private SystemConfig _systemConfig;

    /// <summary>
    /// 分页查询模型，用于查询挂失卡数据。
    /// </summary>
    private readonly LostCardInfoQueryModel _queryModel = new();

    /// <summary>
    /// 构造函数，初始化挂失卡视图模型。
    /// </summary>
    /// <param name="httpClient">HTTP 客户端</param>
    /// <param name="sysPowerServices">系统权限服务</param>
    /// <param name="systemConfigService">系统配置服务</param>
    /// <param name="cardType">卡类型常量服务</param>
    /// <param name="checkRewriterService">检查重写服务</param>
    /// <param name="readerService">读卡器服务</param>
    /// <param name="clientVar">全局客户端变量</param>
    public LostCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService,
        ObdaNo.Domain.Shared.CardType cardType, CheckRewriterService checkRewriterService, ReaderService readerService,
        ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        // Only stores the dependencies and does no I/O, so the configuration and the list stay
        // unloaded until Loaded runs.
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.systemConfigService = systemConfigService;
        this.cardType = cardType;
        this.checkRewriterService = checkRewriterService;
        this.readerService = readerService;
        this._clientVar = clientVar;
    }

    /// <summary>
    /// 检查用户是否拥有挂失卡权限（权限码 16）。
    /// </summary>
    /// <param name="showError">是否显示错误信息</param>
    /// <returns>拥有权限返回 true，否则返回 false</returns>
    async Task<bool> HasPower(bool showError = true)
    {
        // 权限码16：挂失/退功能
        var result = await sysPowerServices.GetPower(16);
        // Both callers in this class use the default showError of true, so a denied permission
        // code 16 always shows the service's errors.
        if (result.Succeeded)
        {
            return true;
        }
        if (showError)
        {
            await View.ShowError(result.Errors, "Error");
        }
        return false;
    }

    /// <summary>
    /// 用户控件加载完成后的初始化操作。
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // 检查权限，无权限则显示无权限提示页面
        if (!await HasPower())
        {
            // Returning here skips loading the configuration, the card types and the list, so
            // every view-model member stays in its initial state.
            View.ShowNoAccessPage();
            return;
        }
        // The configuration is fetched only when IsNull reports it unset, so later Loaded calls on
        // the same instance reuse the cached copy.
        if (_systemConfig.IsNull())
            _systemConfig = await systemConfigService.GetConfigAsync();
        // 添加全部选项并加载卡类型列表
        KeyCardTypes.ClearAll().AddItem(new SysType() { TypeCode = -1, TypeName = L.Text["全部"] }).AddRange(cardType.Items.ToArray());

        // On first load no type is selected, so CardTypeCode is sent as null.
        await ReadPage();
    }

    /// <summary>
    /// 读取挂失卡分页数据并加载到列表中。
    /// </summary>
    /// <param name="queryType">分页查询类型，默认为按页查询</param>
    /// <returns>分页操作任务</returns>
    public async Task ReadPage(QueryType queryType = QueryType.Page)
    {
        // 设置查询条件
        _queryModel.CardTypeCode = SelectedKeyCardType?.TypeCode;
        // The filters are copied into the single reused _queryModel on every call, so each query
        // reflects the current property values.
        _queryModel.KeyCardHolder = KeyCardHolder;
        _queryModel.RoomName = RoomName;
        // A missing System_CanLostGuestCard setting is sent to the server as false.
        _queryModel.CanLostGuestCard = _systemConfig.System_CanLostGuestCard ?? false;
        _queryModel.QueryType = queryType;

        // 调用 API 获取挂失卡数据
        await PaginationQuery<LostCardInfoQueryModel, LostCardInfoDto>("/Api/CardState/GetLostCard", _queryModel, LostCards, int.MaxValue);
        
        // 更新空数据模板可见性
        EmptyDataTemplateVisibility = LostCards.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// 执行挂失卡制作操作，包括验证、读卡、写入卡号和记录保存。
    /// </summary>
    /// <returns>异步操作任务</returns>
    [RelayCommand]
    public async Task MakeCard()
    {
        // The outer catch turns any exception from validation, lookup, the reader or the save into
        // an error dialog.
        try
        {
            // 检查权限
            if (!await HasPower())
            {
                return;
            }

            // 验证挂失卡号是否为空
            if (LostCardNo.IsNullOrWhiteSpace())
            {
                await View.ShowInfo(L.Text["请输入或选择要挂失的卡号"], "Information");
                return;
            }

            // 验证挂失卡号长度（必须为8位）
            if (LostCardNo?.Length != 8)
            {
                // A code passes only with exactly eight characters, for example "1A2B3C4D";
                // "1A2B3C" is rejected here. Null was already rejected by the whitespace check
                // above.
                await View.ShowInfo(L.Text["挂失卡号长度错误"], "Information");
                return;
            }

            // 验证挂失卡号格式（必须是16进制）
            if (!LostCardNo.IsHexString())
            {
                await View.ShowInfo(L.Text["挂失卡号格式错误"], "Information");
                return;
            }

            // 不能挂失当前卡
            if (LostCardNo == _clientVar.CurrCardCode)
            {
                // String == is ordinal and case-sensitive, so "1a2b3c4d" does not match a stored
                // "1A2B3C4D".
                await View.ShowInfo(L.Text["当前卡就是要挂失的卡，不能执行此操作"], "Information");
                return;
            }

            // 在已加载的列表中查找对应的挂失卡信息
            var enteredCardNo = LostCardNo;
            // Assigning SelectedLostCard triggers OnSelectedLostCardChanged, which overwrites
            // LostCardNo with the match's CardCode, or with null when nothing matches. The next
            // line restores the typed value.
            SelectedLostCard = LostCards.FirstOrDefault(l => l.CardCode == enteredCardNo);
            LostCardNo = enteredCardNo;
            // If the code is not in the loaded page, the same endpoint is queried with only
            // LostCardNo set and default pagination.
            if (SelectedLostCard == null)
            {
                // 列表中未找到，通过 API 查询
                var queryModel = new QueryDto<LostCardInfoQueryModel>(new()
                {
                    LostCardNo = LostCardNo,
                }, new PaginationModel());

                var result = await httpClient.PostJsonAsync<QueryDto<LostCardInfoQueryModel>, List<LostCardInfoDto>>(
                        "/Api/CardState/GetLostCard", queryModel);

                if (!result.Succeeded)
                {
                    await View.ShowError(result.Errors, L.Text["Error"]);
                    return;
                }
                // Takes the first returned record, or null if none match. MakeCard still continues
                // with a null record, leaving the room and lock fields of the saved record empty.
                SelectedLostCard = result.Data.FirstOrDefault();
            }

            // 检查是否允许挂失宾客卡
            if (SelectedLostCard?.CardTypeCode == 1 && _systemConfig.System_CanLostGuestCard == false)
            {
                // This block applies only when the setting is explicitly false. A null setting
                // does not block here, although ReadPage sends null as false.
                await View.ShowInfo(L.Text["要挂失宾客卡请使用“退房卡”，请在“特殊卡管理”制作“退房卡”"], "Information");
                return;
            }

            // 制卡前置检查
            if (!await checkRewriterService.PreparedIssue(View))
            {
                // PreparedIssue receives the view so it can show its own prompts; a false result
                // ends the command silently.
                return;
            }

            // 确认操作
            if (await View.ShowConfirm(L.Text["是否确定要制作挂失卡?"], "Question") != DialogResult.Yes)
                return;

            // 开始制卡，并重试直到成功
            try
            {
                // The WinForms message box is modal, so the card write starts only after the user
                // confirms the card is on the reader.
                MessageBox.Show(L.Text["请插入要挂失的卡,插好后可以【确定】开始制卡,并保持卡片在读卡器上不要移动"]);

                // The flag is set before the loop, and the finally block clears it on every exit:
                // return, break or exception.
                _clientVar.IsMakingCard = true;

                // The loop repeats only when the reader reports an error and the user chooses to
                // retry. It ends through return or through the break after a successful save.
                while (true)
                {
                    // 调用 SDK 写入挂失卡号
                    var cardResult = await readerService.LS_MakeLostCard(LostCardNo);
                    // Only ResultStatus.Error counts as a failure. Any other status proceeds and
                    // uses cardResult.Data as the written card code.
                    if (cardResult.Status == ResultStatus.Error)
                    {
                        if (await View.ShowConfirm(cardResult.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) ==
                            DialogResult.Yes)
                            continue;
                        else
                        {
                            // Declining a retry ends the command, and the finally block still
                            // clears IsMakingCard.
                            return;
                        }
                    }
                    // 构建制卡记录
                    var makeCardRecord = new MakeCardRecord()
                    {
                        CardCode = cardResult.Data,
                        CardTypeCode = 7,
                        CardType = "LOST_CARD",
                        UserID = _clientVar.UserId,
                        UserName = _clientVar.UserName,
                        IDCode = _clientVar.UserId,
                        IDType = "Others",
                        Operator = _clientVar.UserId,
                        ReplaceNo = 0,
                        BuildingCode = SelectedLostCard?.BuildingCode,
                        Building = SelectedLostCard?.Building,
                        LayerList = SelectedLostCard?.LayerList,
                        RoomCode = SelectedLostCard?.RoomCode,
                        SubRoomCode = SelectedLostCard?.SubRoomCode,
                        RoomName = SelectedLostCard?.RoomName,
                        LockNoList = SelectedLostCard?.LockNoList,
                        LostCardCode = LostCardNo,
                        Remark = $"Loss KeyCard:{LostCardNo}",
                        IDDate = SelectedLostCard?.AutoCode,
                    };

                    // 保存制卡记录到数据库
                    var result = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                    "/Api/MakeCardRecord/AddMakeLostCardRecord", makeCardRecord);

                    // The saved record uses type code 7 and "LOST_CARD", the reader's returned
                    // card code, and the current user as user, ID and operator. Its room, lock and
                    // AutoCode fields come from SelectedLostCard. A failed save shows errors and
                    // returns without reloading the list.
                    if (!result.Succeeded)
                    {
                        await View.ShowError(result.Errors, L.Text["Error"]);
                        return;
                    }
                    // Reloads the list with the current filters so the change made on the server
                    // appears in the list.
                    await ReadPage(QueryType.Page);

                    await View.ShowInfo(L.Text["制卡成功"], "Information");
                    // The loop exits successfully only after both the save and the refresh have
                    // completed.
                    break;
                }

            }
            finally
            {
                _clientVar.IsMakingCard = false;
            }
        }
        catch (Exception e)
        {
            // By the time this runs, the inner finally has already reset IsMakingCard if the
            // failure happened after it was set.
            await View.ShowError($"{e.Message}", "Error");
        }
    }

    /// <summary>
    /// 导出挂失卡数据到 Excel 文件。
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        // Export uses the loaded collection rather than querying again, so an empty list stops the
        // export here.
        if (LostCards.Count == 0)
        {
            await base.View.ShowInfo(L.Text["暂无数据导出"], "Information");
            return;
        }
        // The view is cast to LostCardView to reach its grid, which supplies the layout, while
        // LostCards supplies the rows.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<LostCardView>().LostCard, LostCards);
    }

    /// <summary>
    /// 关闭挂失卡窗口。
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        // Delegates closing to the view.
        View.Close();
    }

    /// <summary>
    /// 刷新挂失卡列表数据。
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        // Re-runs the default page query with whatever filter values are currently set.
        await ReadPage();
    }

    /// <summary>
    /// 钥匙卡类型下拉框选择变更事件处理函数。
    /// </summary>
    async partial void OnSelectedKeyCardTypeChanged(SysType? oldValue, SysType? newValue)
    {
        try
        {
            // Clearing the selection does not trigger a query, so the list keeps its last results.
            if (SelectedKeyCardType == null)
            {
                return;
            }

            // 选择宾客卡且客人卡不能挂失时显示提示
            if (this._systemConfig.System_CanLostGuestCard == false && SelectedKeyCardType.TypeCode == 1)
            {
                // A guest-type selection is blocked only when the setting is explicitly false. The
                // list then keeps its previous results, and the selection stays set, so a later
                // ReadPage still sends type code 1.
                await base.View.ShowInfo(L.Text["要挂失宾客卡请使用“退房卡”，请在“特殊卡管理”制作“退房卡”"], "Information");
                return;
            }

            // Every other type, including the "All" entry with TypeCode -1, is sent as
            // CardTypeCode.
            await ReadPage();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    /// <summary>
    /// 钥匙卡持有人搜索文本变更事件处理函数。
    /// </summary>
    async partial void OnKeyCardHolderChanged(string? oldValue, string? newValue)
    {
        try
        {
            // A query runs on every change of the property. Because the handler is async void,
            // exceptions must be caught here, or they would escape to the dispatcher.
            await ReadPage();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    /// <summary>
    /// 房间名称搜索文本变更事件处理函数。
    /// </summary>
    async partial void OnRoomNameChanged(string? oldValue, string? newValue)
    {
        try
        {
            // A query runs on every change of RoomName, and the local catch is needed for the same
            // reason as in the holder handler.
            await ReadPage();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    /// <summary>
    /// 挂失卡列表选择变更事件处理函数。
    /// </summary>
    partial void OnSelectedLostCardChanged(LostCardInfoDto? oldValue, LostCardInfoDto? newValue)
    {
        // Clearing the selection sets LostCardNo to null, which is why MakeCard saves and restores
        // the typed code around its own assignment.
        LostCardNo = SelectedLostCard?.CardCode;
    }
}
