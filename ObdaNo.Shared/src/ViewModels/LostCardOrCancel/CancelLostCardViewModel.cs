/*
 * Lists lost key cards whose loss can be cancelled, filtered by card type, holder and room, and
 * makes an "un-lost" card for one of them. Loaded checks permission, loads the system config once,
 * fills the card-type list and runs the first query. ReadPage copies the filters into a reused
 * query model and reloads the grid, and every filter change calls it again. MakeCard checks the
 * entered card number, finds its row locally or from the server, writes the card through the
 * reader with retries, saves a make-card record and refreshes the list.
 */
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.LostCardOrCancel;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models.Enumerations;
using LockSDK.Service;
using MiniExcelLibs.Attributes;
using System.Net.Http;
using System.Net.Http.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Model.Models.CardStates;
using ObdaNo.Shared.Services;
using System.Collections.ObjectModel;
using ObdaNo.Domain.Model.Dtos.CardStates;
using Domain.Model;
using System.Windows;
using System.Windows.Forms;
using ObdaNo.Domain.Model.Entities;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using UserControl = System.Windows.Controls.UserControl;
using Application.Contracts.Dtos;

namespace ObdaNo.Shared.ViewModels.LostCardOrCancel;
/// <summary>
/// 挂失卡取消
/// </summary>
public partial class CancelLostCardViewModel : UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;
    private readonly SystemConfigService systemConfigService;
    /// <summary>
    /// Its Items fill KeyCardTypes after the "all" entry in Loaded.
    /// </summary>
    private readonly CardType cardType;
    private readonly CheckRewriterService checkRewriterService;
    private readonly ReaderService readerService;
    /// <summary>
    /// Shared client state read here: the current card code, the user's id and name, and the
    /// IsMakingCard flag that MakeCard sets while writing.
    /// </summary>
    private readonly ClientVar clientVar;

    public CancelLostCardViewModel(HttpClient httpClient,
        SysPowerServices sysPowerServices,
        SystemConfigService systemConfigService,
        CardType cardType,
        CheckRewriterService checkRewriterService,
        ReaderService readerService,
        ClientVar clientVar)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.systemConfigService = systemConfigService;
        this.cardType = cardType;
        this.checkRewriterService = checkRewriterService;
        this.readerService = readerService;
        this.clientVar = clientVar;
        // Created once and reused; ReadPage overwrites every filter field before each query.
        _queryModel = new LostCardInfoQueryModel();
    }



    [ObservableProperty]
    private ObservableCollection<global::Domain.Shared.SysType> keyCardTypes = [];

    /// <summary>
    /// A null selection sends a null CardTypeCode; the "all" entry sends -1.
    /// </summary>
    [ObservableProperty]
    private global::Domain.Shared.SysType selectedKeyCardType;

    [ObservableProperty]
    private string? keyCardHolder;

    [ObservableProperty]
    private string? roomName;

    /// <summary>
    /// The loaded page of results; MakeCard searches it by CardCode before asking the server.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<LostCardInfoDto> lostCards = [];

    [ObservableProperty]
    private LostCardInfoDto selectedLostCard;

    /// <summary>
    /// 空状态下
    /// </summary>
    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility = Visibility.Collapsed;

    private readonly LostCardInfoQueryModel _queryModel;
    /// <summary>
    /// ReadPage reads System_CanLostGuestCard from this, so a query before Loaded has set it
    /// throws; the filter handlers catch and show that exception.
    /// </summary>
    private SystemConfig _systemConfig;
    public override async Task Loaded(object sender, EventArgs e)
    {
        // HasPower shows the permission errors first, then the no-access page replaces the content
        // and loading stops.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        // Fetched only on the first Loaded; later loads reuse the same config.
        if (_systemConfig.IsNull())
        {
            _systemConfig = await systemConfigService.GetConfigAsync();
        }
        // Clearing first keeps repeated Loaded calls from duplicating entries; the "all" entry
        // (TypeCode -1) always comes first.
        KeyCardTypes.ClearAll()
            .AddItem(new global::Domain.Shared.SysType { TypeCode = -1, TypeName = L.Text["全部"] })
            .AddRange(cardType.Items.ToArray());
        await ReadPage();

    }

    public async Task ReadPage(QueryType queryType = QueryType.Query)
    {
        _queryModel.CardTypeCode = SelectedKeyCardType?.TypeCode;
        _queryModel.KeyCardHolder = KeyCardHolder;
        _queryModel.RoomName = RoomName;
        // A config value that is not set counts as false.
        _queryModel.CanLostGuestCard = _systemConfig.System_CanLostGuestCard ?? false;
        _queryModel.QueryType = queryType;
        await PaginationQuery<LostCardInfoQueryModel, LostCardInfoDto>("/Api/CardState/GetUnLostCard", _queryModel,
            LostCards);
        // Shows the empty-state template when the query returns no rows, e.g. 0 rows gives Visible
        // and 3 rows gives Collapsed.
        EmptyDataTemplateVisibility = LostCards.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Asks for permission 17 and returns its Succeeded flag; with showError false a denial returns
    /// false silently.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var power = await sysPowerServices.GetPower(17);
        if (power.Succeeded)
            return true;
        if (showError)
            await View.ShowError(power.Errors);
        return false;
    }

    [RelayCommand]
    public async Task MakeCard()
    {
        try
        {
            if (!await HasPower())
                return;
            // LostCardNo is either typed or copied from the grid selection by
            // OnSelectedLostCardChanged.
            if (!LostCardNo.IsNullOrWhiteSpace())
            {
                // Exactly eight characters are required, e.g. "1A2B3C" with six is rejected.
                if (LostCardNo?.Length != 8)
                {
                    await View.ShowInfo(L.Text["取消挂失卡号长度错误"]);
                    return;
                }

                // Every character must be hexadecimal, e.g. "1A2B3C4G" fails on the G.
                if (!Infrastructure.Shared.Extensions.ExtendString.IsHexString(LostCardNo))
                {
                    await View.ShowInfo(L.Text["取消挂失卡号格式错误"]);
                    return;
                }

                // Refuses when the number equals clientVar.CurrCardCode.
                if (LostCardNo == clientVar.CurrCardCode)
                {
                    await View.ShowInfo(L.Text["当前卡就是要取消挂失的卡，不能执行此操作"]);
                    return;
                }

                // Looking up the typed number also moves the grid selection, whose handler rewrites
                // LostCardNo; the typed number is kept in cardNo, used for the server lookup and
                // written back afterwards.
                var cardNo = LostCardNo;
                SelectedLostCard = LostCards.FirstOrDefault(l => l.CardCode == cardNo);
                // The card is not on the loaded page, so the server is queried with only the card
                // number and default pagination.
                if (SelectedLostCard is null)
                {
                    var queryDto = new QueryDto<LostCardInfoQueryModel>(
                        new LostCardInfoQueryModel() { LostCardNo = cardNo }, new PaginationModel());
                    var result =
                        await httpClient.PostJsonAsync<
                            QueryDto<LostCardInfoQueryModel>,
                            List<LostCardInfoDto>>
                        ("/Api/CardState/GetUnLostCard", queryDto);
                    if (!result.Succeeded)
                    {
                        await View.ShowError(result.Errors);
                        return;
                    }

                    // If the server returns nothing this stays null, and the record's room fields
                    // are then null.
                    SelectedLostCard = result.Data.FirstOrDefault();
                }

                LostCardNo = cardNo;
            }
            else
            {
                await View.ShowInfo(L.Text["请输入或选择要取消挂失的卡号"]);
                return;
            }

            if (!await checkRewriterService.PreparedIssue(View))
                return;
            if (await View.ShowConfirm(L.Text["是否确定要制作取消挂失卡?"], "Question") != DialogResult.Yes)
                return;
            // Repeats until the card is written and recorded or the user declines a retry; the
            // finally clears IsMakingCard on every pass, including returns and exceptions.
            do
            {
                try
                {
                    clientVar.IsMakingCard = true;
                    // On success Data holds the code of the newly made card, which becomes the
                    // record's CardCode.
                    var rlt = await readerService.LS_MakeUnLostCard(LostCardNo, 0);
                    if (rlt.Status != Status.Ok)
                    {
                        // Yes goes round the loop again; any other answer ends the command.
                        var r = await View.ShowConfirm(rlt.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]);
                        if (r != DialogResult.Yes)
                            return;
                    }
                    else
                    {
                        var rCode = rlt.Data;
                        // Card type code 8 and "UN_LOST_CARD" are fixed; the operator's id fills
                        // UserID, IDCode and Operator; room details come from the matched row, and
                        // IDDate carries its AutoCode.
                        var record = new MakeCardRecord()
                        {
                            CardCode = rCode,
                            CardTypeCode = 8,
                            CardType = "UN_LOST_CARD",
                            UserID = clientVar.UserId,
                            UserName = clientVar.UserName,
                            IDCode = clientVar.UserId,
                            IDType = "Others",
                            Operator = clientVar.UserId,
                            ReplaceNo = 0,
                            BuildingCode = SelectedLostCard?.BuildingCode,
                            Building = SelectedLostCard?.Building,
                            LayerList = SelectedLostCard?.LayerList,
                            RoomCode = SelectedLostCard?.RoomCode,
                            SubRoomCode = SelectedLostCard?.SubRoomCode,
                            RoomName = SelectedLostCard?.RoomName,
                            LockNoList = SelectedLostCard?.LockNoList,
                            LostCardCode = LostCardNo,
                            Remark = "UnLoss KeyCard:" + LostCardNo,
                            IDDate = SelectedLostCard?.AutoCode,
                        };
                        var m = await httpClient.PostJsonAsync<MakeCardRecord, int>
                            ("/Api/MakeCardRecord/AddMakeUnLostCardRecord", record);
                        // The card is already written when this save fails; the error is shown and
                        // the list is not refreshed.
                        if (!m.Succeeded)
                        {
                            await View.ShowError(m.Errors);
                            return;
                        }

                        // Reloads with the current filters before reporting success; the break
                        // then leaves the retry loop.
                        await ReadPage();
                        await View.ShowInfo(L.Text["制卡成功"]);
                        break;
                    }
                }
                finally
                {
                    clientVar.IsMakingCard = false;
                }
            } while (true);
        }
        catch (Exception e)
        {
            // Exceptions from validation, lookup, reader or HTTP calls end up here as a message.
            await View.ShowError(e.Message);
        }
    }

    [RelayCommand]
    public async Task Export()
    {
        // An empty list shows a notice instead of exporting.
        if (LostCards.Count == 0)
        {
            await View.ShowInfo(L.Text["暂无数据导出"]);
            return;
        }

        // Passes the view's LostCard grid together with the LostCards data to the Excel export
        // helper.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<CancelLostCardView>().LostCard, LostCards);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }

    [RelayCommand]
    public async Task Refresh()
    {
        await ReadPage();
    }

    /// <summary>
    /// Async void handlers cannot hand exceptions back to the property setter, so each one catches
    /// and shows its own errors.
    /// </summary>
    async partial void OnSelectedKeyCardTypeChanged(global::Domain.Shared.SysType oldValue, global::Domain.Shared.SysType newValue)
    {
        try
        {
            await ReadPage();
        }
        catch (Exception e)
        {
            await View.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Same reload on every change of the holder filter.
    /// </summary>
    async partial void OnKeyCardHolderChanged(string? oldValue, string? newValue)
    {
        try
        {
            await ReadPage();
        }
        catch (Exception e)
        {
            await View.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Same reload on every change of the room filter.
    /// </summary>
    async partial void OnRoomNameChanged(string? oldValue, string? newValue)
    {
        try
        {
            await ReadPage();
        }
        catch (Exception e)
        {
            await View.ShowError(e.Message);
        }
    }

    /// <summary>
    /// The number MakeCard acts on, typed by the user or mirrored from the selected row.
    /// </summary>
    [ObservableProperty] private string? lostCardNo;

    /// <summary>
    /// Keeps LostCardNo in step with the grid; clearing the selection sets it to null, which is why
    /// MakeCard keeps the typed number aside.
    /// </summary>
    partial void OnSelectedLostCardChanged(LostCardInfoDto? oldValue,
        LostCardInfoDto? newValue)
    {
        LostCardNo = SelectedLostCard?.CardCode;
    }
}
