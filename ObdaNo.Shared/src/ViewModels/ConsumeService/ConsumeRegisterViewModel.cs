/*
 * Runs a counter-based consumption register for guest cards. On load it checks the user's
 * permission, fetches the consumption categories, selects the first one and starts a background
 * polling loop. The loop watches the card code that `clientVar` reports for the card reader, runs
 * a series of checks against the selected category and the server, and posts a consume record when
 * all checks pass. The start/stop commands only flip `_consumeRegisterStatus`, which the loop
 * reads each pass, and `Closed` sets the kill flag that ends it. After a successful registration
 * the summary counts and record grid are reloaded through `Refresh`, which also runs whenever the
 * category selection changes.
 */
using System.Collections.ObjectModel;
using System.Media;
using System.Text.Json;
using System.Windows;
using System.Windows.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.Views.ConsumeService;
using ObdaNo.Shared.Views.ReportViewer;
using Furion.Localization;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Reporting.WinForms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.ConsumeService;

public partial class ConsumeRegisterViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    LockSdkDllService lockSdkDllService,
    ClientVar clientVar)
    : UserControlViewModelBase
{
    [ObservableProperty] private ObservableCollection<CardConsumeType> _cardConsumeTypes = [];
    [ObservableProperty] private ObservableCollection<ConsumeRecordDto> _consumeRecordDtos = [];
    /// <summary>
    /// Shown when the record list returned for the selected category is empty; updated in
    /// `GetCheckedInConsumeRecord`.
    /// </summary>
    [ObservableProperty] private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;
    /// <summary>
    /// Status text shown to the operator; the polling loop overwrites it on every check it fails or
    /// passes.
    /// </summary>
    [ObservableProperty] private string _consumeInfo = "Loading";

    /// <summary>
    /// Pause switch read by the loop on each pass: false keeps the loop alive but idle, true lets
    /// it process cards.
    /// </summary>
    private bool _consumeRegisterStatus;

    /// <summary>
    /// These two visibilities are always set as opposite pairs so only one of the start/stop
    /// buttons shows.
    /// </summary>
    [ObservableProperty] private Visibility _startConsumeRegisterVisibility = Visibility.Visible;
    [ObservableProperty] private Visibility _stopConsumeRegisterVisibility = Visibility.Collapsed;
    /// <summary>
    /// Set only by `Closed`; once true the loop exits on its next pass and clears
    /// `_consumeRegisterTask`.
    /// </summary>
    private bool _killConsumeRegisterTask;
    /// <summary>
    /// Holds the running loop so a second start command does not launch another one while it is
    /// alive.
    /// </summary>
    private Task? _consumeRegisterTask;
    /// <summary>
    /// Last card code the loop acted on; a card is processed once and then ignored until the
    /// reported code changes.
    /// </summary>
    private string? _consumeCardCode;
    [ObservableProperty] private Visibility _showLoading = Visibility.Collapsed;

    [ObservableProperty] private CardConsumeType? _selectedCardConsumeType;

    [ObservableProperty] private string? _startTimeString;

    [ObservableProperty] private string? _endTimeString;

    /// <summary>
    /// Mirrors the selected category's flag for display; the loop reads the flag from the category
    /// itself, not from here.
    /// </summary>
    [ObservableProperty] private bool? _cardInvalidAtTimeToday;

    [ObservableProperty] private int? _orderTimes;

    [ObservableProperty] private int? _consumeTimes;

    [ObservableProperty] private int? _leftTimes;

    #region Load Methods

    /// <summary>
    /// Asks the permission service for a fixed permission id and optionally shows its errors; used
    /// both on load and before each start.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var result = await sysPowerServices.GetPower(49, "");
        if (result.Succeeded) return true;
        if (showError) await View.ShowError(result.Errors);
        return false;
    }

    /// <summary>
    /// Permission is checked first so a user without access sees the no-access page and never
    /// starts the loop.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        var resultCardConsumeType =
            await httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllAuth");
        if (!resultCardConsumeType.Succeeded)
        {
            await View.ShowError(resultCardConsumeType.Errors);
            return;
        }

        // Setting the selection below fires `OnSelectedCardConsumeTypeChanged`, which loads the
        // summary and records for that category.
        CardConsumeTypes.ClearAll().AddRangeX(resultCardConsumeType.Data);
        SelectedCardConsumeType = CardConsumeTypes.FirstOrDefault();


        // Starts registration immediately, so the operator only needs to place a card once the
        // view is open.
        await StartConsumeRegister();
    }

    public override Task Closed(object sender, EventArgs e)
    {
        // Only signals the loop; it exits on its next pass, which can be up to a few seconds later
        // while it is inside a delay.
        _killConsumeRegisterTask = true;
        return base.Closed(sender, e);
    }


    /// <summary>
    /// Fills the three counters (ordered, consumed, left) shown for the category; on failure the
    /// old values stay.
    /// </summary>
    private async Task GetCheckedInConsumeSummary(CardConsumeType cardConsumeType)
    {
        var resultCheckedInRooms = await
            httpClient.PostJsonAsync<CardConsumeType, ConsumeOrderDetailSummaryDto>(
                "/Api/CardConsumeOrders/GetCheckedInConsumeOrderDetailSummary", cardConsumeType);
        if (!resultCheckedInRooms.Succeeded)
        {
            await View.ShowError(resultCheckedInRooms.Errors);
            return;
        }

        OrderTimes = resultCheckedInRooms.Data.OrderTimes;
        ConsumeTimes = resultCheckedInRooms.Data.ConsumeTimes;
        LeftTimes = resultCheckedInRooms.Data.LeftTimes;
    }

    private async Task GetCheckedInConsumeRecord(CardConsumeType cardConsumeType)
    {
        var resultConsumeRecords = await
            httpClient.PostJsonAsync<CardConsumeType, List<ConsumeRecordDto>>(
                "/Api/CardConsumeOrders/GetCheckedInConsumeRecord", cardConsumeType);
        if (!resultConsumeRecords.Succeeded)
        {
            await View.ShowError(resultConsumeRecords.Errors);
            return;
        }


        // The collection is cleared and refilled in place so bindings on `ConsumeRecordDtos` keep
        // working.
        ConsumeRecordDtos.ClearAll().AddRange(resultConsumeRecords.Data.ToArray());
        EmptyDataTemplateVisibility =
            ConsumeRecordDtos.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    #endregion


    [RelayCommand]
    public async Task StartConsumeRegister()
    {
        // Without permission or an enabled reader the command only writes the reason to
        // `ConsumeInfo` and leaves the buttons unchanged.
        if (!await HasPower())
        {
            ConsumeInfo = L.Text["你没有计次消费的权限"];
            _consumeRegisterStatus = false;
            return;
        }

        if (clientVar.EnableConsume != true)
        {
            ConsumeInfo = L.Text["发卡器未启用此功能，请与厂商或当地经销商联系"];
            _consumeRegisterStatus = false;
            return;
        }

        ConsumeInfo = L.Text["请放卡到发卡机上"];
        StartConsumeRegisterVisibility = Visibility.Collapsed;
        StopConsumeRegisterVisibility = Visibility.Visible;
        _consumeRegisterStatus = true;
        // `StartNew` with an async delegate yields a task of a task; awaiting it gives the inner
        // task, which is the long-running loop itself. On a restart after Stop the existing loop
        // is reused, because the field is still set.
        _consumeRegisterTask ??= await Task.Factory.StartNew(ConsumeRegisterTask);
    }

    [RelayCommand]
    public void StopConsumeRegister()
    {
        // Stopping does not end the loop or clear `_consumeCardCode`, so a card still on the
        // reader is not processed again after a restart.
        ConsumeInfo = "";
        StartConsumeRegisterVisibility = Visibility.Visible;
        StopConsumeRegisterVisibility = Visibility.Collapsed;
        _consumeRegisterStatus = false;
    }

    /// <summary>
    /// Polling loop that normally waits about 1 s between passes and 3 s after a rejection. Each
    /// rejection shows a message, plays the failure sound and restarts from the top.
    /// </summary>
    public async Task ConsumeRegisterTask()
    {
        while (true)
        {
            if (_killConsumeRegisterTask)
            {
                _consumeRegisterTask = null;
                break;
            }

            // While paused the loop keeps rewriting the stopped message each second, so it
            // overwrites any text set by `StopConsumeRegister`.
            if (!_consumeRegisterStatus)
            {
                ConsumeInfo = L.Text["已停止消费登记"];
                await Task.Delay(1000);
                continue;
            }

            #region Valid CardCode

            // Same code as last pass means the card was already handled; for example a rejected
            // card must be lifted and placed again, since an empty code in between resets the
            // comparison.
            if (_consumeCardCode == clientVar.CurrCardCode)
            {
                await Task.Delay(1000);
                continue;
            }

            // The code is stored before it is validated, so an empty code is also remembered and
            // the next real card counts as a change.
            _consumeCardCode = clientVar.CurrCardCode;
            if (string.IsNullOrWhiteSpace(_consumeCardCode))
            {
                ConsumeInfo = L.Text["请放卡到发卡机上"];
                await Task.Delay(1000);
                continue;
            }

            #endregion

            #region Valid Card

            // Rechecked here because the reader setting can change after the start command checked
            // it.
            if (clientVar.EnableConsume != true)
            {
                ConsumeInfo = L.Text["发卡器未启用此功能，请与厂商或当地经销商联系"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            if (clientVar.CurrCardTypeCode != 1)
            {
                ConsumeInfo =
                    L.Text["当前卡为非宾客卡"];
                await PlaySound(3);
                await Task.Delay(1000);
                continue;
            }

            if (SelectedCardConsumeType == null)
            {
                ConsumeInfo =
                    L.Text["请选择消费类别"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            #endregion

            #region Service time limit

            // Both bounds are inclusive; with a window of 08:00–10:00, a card at 10:00 passes and
            // one at 10:00:01 is rejected. A window that crosses midnight (StartTime later than
            // EndTime) rejects every time.
            if (TimeOnly.FromTimeSpan(DateTime.Now.TimeOfDay) < SelectedCardConsumeType.StartTime
                ||
                TimeOnly.FromTimeSpan(DateTime.Now.TimeOfDay) > SelectedCardConsumeType.EndTime)
            {
                ConsumeInfo =
                    L.Text["不在服务时间范围内,不能登记"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            #endregion

            // Every exit path below collapses `ShowLoading` again before continuing.
            ShowLoading = Visibility.Visible;
            ConsumeInfo = L.Text["正在进行消费登记..."];
            var cardState = new CardState
            {
                CardCode = _consumeCardCode,
            };
            // Fetches all order details for the card code; the checks that follow use the first
            // detail for card-level state and a matched detail for the category.
            var resultConsumeOrderDetails = await httpClient
                .PostJsonAsync<CardState, List<ConsumeOrderDetailDto>>(
                    requestUri: "/Api/CardConsumeOrders/GetConsumeOrderDetailByCard",
                    value: cardState);
            if (!resultConsumeOrderDetails.Succeeded)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = resultConsumeOrderDetails.Errors;
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            if (resultConsumeOrderDetails.Data.Count == 0)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = L.Text["没有可用的消费次数"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            var consumeOrderDetailDto =
                resultConsumeOrderDetails.Data.First();

            // Plan, expiry, state and check-in checks all read the first returned detail, not the
            // one matching the selected category.
            if (consumeOrderDetailDto.IsPlanOrder == true)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = L.Text["无效卡"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            #region Valid card checkOutDate/State

            // A card is rejected if its checkout time has passed or its state is not the one value
            // accepted here.
            if (consumeOrderDetailDto.CheckOutDate < DateTime.Now ||
                consumeOrderDetailDto.State != 1)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = L.Text["此卡已过期"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            #endregion

            #region Valid card checkInDate

            // When the category demands it, a card checked in today inside the service window is
            // refused; with a window of 07:00–09:00, a card issued today at 07:30 is refused,
            // while one issued yesterday at 07:30 passes.
            if (SelectedCardConsumeType.CardInvalidAtTimeToday == true)
            {
                if (consumeOrderDetailDto.CheckInDate is not null &&
                    consumeOrderDetailDto.CheckInDate.Value.Date == DateTime.Now.Date &&
                    SelectedCardConsumeType.StartTime <= TimeOnly.FromTimeSpan(consumeOrderDetailDto.CheckInDate.Value.TimeOfDay) &&
                    TimeOnly.FromTimeSpan(consumeOrderDetailDto.CheckInDate.Value.TimeOfDay) <= SelectedCardConsumeType.EndTime)
                {
                    ShowLoading = Visibility.Collapsed;
                    ConsumeInfo = L.Text["当日此时段发的卡无效"];
                    await PlaySound(3);
                    await Task.Delay(3000);
                    continue;
                }
            }

            #endregion

            #region Valid consumeOrderDetail

            // Picks the detail whose type code equals the selected category; a card may hold
            // details for several categories.
            var detail = resultConsumeOrderDetails.Data.FirstOrDefault(c => c.TypeCode == SelectedCardConsumeType.TypeCode);

            if (detail is null)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = L.Text["当前卡没有预订此消费类型"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            // Zero or negative remaining counts block registration before any server record is
            // written.
            if (detail.LeftTimes <= 0)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = L.Text["当前卡的消费次数已用完"];
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            #endregion

            #region Valid ConsumeRecords


            // Asks for records already made today for this detail, to catch a repeat use on the
            // same day.
            var resultConsumeRecords = await httpClient
                .PostJsonAsync<ConsumeOrderDetailDto, List<CardConsumeRecords>>(
                    requestUri: "/Api/CardConsumeOrders/GetTodayConsumeRecord", value: detail);
            if (!resultConsumeRecords.Succeeded)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = resultConsumeRecords.Errors;
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            if (resultConsumeRecords.Data.Count > 0)
            {
                // The loop runs off the UI thread, so the confirm dialog is created through the
                // dispatcher; the returned task is awaited. Any answer other than Yes rejects this
                // pass.
                if (await View.Dispatcher.Invoke(() =>
                        View.ShowConfirm(
                            L.Text["当前卡当日已经消费登记过，是否要多次消费?"], "Question")) !=
                    DialogResult.Yes)
                {
                    ShowLoading = Visibility.Collapsed;
                    ConsumeInfo = L.Text["当前卡当日已经消费登记过"];
                    await PlaySound(3);
                    await Task.Delay(3000);
                    continue;
                }
            }

            #endregion

            // Posts the detail to create one consume record; the server's integer result is not
            // used here.
            var resultConsumeRecord = await httpClient.PostJsonAsync<ConsumeOrderDetailDto, int>(
                requestUri: "/Api/CardConsumeOrders/AddConsumeRecord", value: detail);
            if (!resultConsumeRecord.Succeeded)
            {
                ShowLoading = Visibility.Collapsed;
                ConsumeInfo = resultConsumeRecord.Errors;
                await PlaySound(3);
                await Task.Delay(3000);
                continue;
            }

            ShowLoading = Visibility.Collapsed;
            ConsumeInfo = L.Text["消费登记成功"];
            await PlaySound(1);
            // Refresh touches view elements (loading overlay, collections), so it is run on the UI
            // thread through the dispatcher and awaited.
            await View.Dispatcher.Invoke(Refresh);
            await Task.Delay(1000);
        }
    }

    /// <summary>
    /// Status 1 plays the success beep and sound, 2 and 3 play the failure beep with their own
    /// sound file; any other value does nothing. Errors are swallowed so a missing file or reader
    /// fault never stops the registration loop.
    /// </summary>
    private async Task PlaySound(int status)
    {
        try
        {
            switch (status)
            {
                case 1:
                    await lockSdkDllService.LS_BeepOk();
                    var sp1 = new SoundPlayer(AppContext.BaseDirectory + "Resources\\Welcome.wav");
                    sp1.Play();
                    break;
                case 2:
                    await lockSdkDllService.LS_BeepFailure();
                    var sp2 = new SoundPlayer(AppContext.BaseDirectory + "Resources\\Thanks.wav");
                    sp2.Play();
                    break;
                case 3:
                    await lockSdkDllService.LS_BeepFailure();
                    var sp3 = new SoundPlayer(AppContext.BaseDirectory + "Resources\\Chord.wav");
                    sp3.Play();
                    break;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    [RelayCommand]
    public async Task Refresh()
    {
        // With no category selected there is nothing to query, and no loading overlay is shown.
        if (SelectedCardConsumeType == null) return;
        // The overlay is disposed when the method ends, after both loads, whether they succeed or
        // show an error.
        using var loading = View.ShowLoading();
        await GetCheckedInConsumeSummary(SelectedCardConsumeType);
        await GetCheckedInConsumeRecord(SelectedCardConsumeType);
    }


    [RelayCommand]
    public void Print()
    {
        // Resolves a fresh report viewer from the container and fills the report from the rows in
        // the view's record grid, so the printout matches what is on screen.
        var userControl = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        userControl.ViewModel.AS<WpfReportViewerViewModel>()
            .InitReportFromDataGrid("Reports\\CardConsumeRecords\\CardConsumeRecords.rdlc",
                base.View.AS<ConsumeRegisterView>().CardConsumeRecords);
        userControl.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        // Exports the same record grid that `Print` uses.
        await ExcelHelper.ExportExcelFromDataGrid(this,
            View.AS<ConsumeRegisterView>().CardConsumeRecords);
    }


    /// <summary>
    /// Generated hook that runs each time `SelectedCardConsumeType` changes. It copies the
    /// category's time window and flag into display properties and reloads its summary and records.
    /// Because it is async void, the catch keeps load errors from escaping as unhandled exceptions.
    /// </summary>
    async partial void OnSelectedCardConsumeTypeChanged(CardConsumeType? oldValue, CardConsumeType? newValue)
    {
        try
        {
            // Clearing the selection leaves the previous times, counts and records on screen.
            if (newValue == null) return;
            StartTimeString = newValue.StartTimeString;
            EndTimeString = newValue.EndTimeString;
            CardInvalidAtTimeToday = newValue.CardInvalidAtTimeToday;

            using var _ = View.ShowLoading();
            await GetCheckedInConsumeSummary(newValue);
            await GetCheckedInConsumeRecord(newValue);
        }
        catch (Exception e)
        {
            await View.ShowError(e.Message);
        }
    }
}
