/*
 * Shows and edits, for each consume type, how many uses a card record's consume order has left.
 * Loaded fetches all authorised consume types and the order's existing details over HTTP. It turns
 * each detail into a row, then adds a default row for each type the order lacks. OkAsync checks
 * the rows and posts the whole list back in one request, closing the view on success.
 * SelectedConsumeOrder must be set before the view loads, with both check-in and check-out dates
 * present.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.ConsumeService.ConsumeOrderDetails;

public partial class EditOrderTimesViewModel : Base.ViewModelBase
{
    private readonly HttpClient _httpClient;

    public EditOrderTimesViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public MakeCardRecord SelectedConsumeOrder { get; set; }

    [ObservableProperty]
    private ObservableCollection<ConsumeOrderTimesDto> _ConsumeOrderTimes = [];

    [ObservableProperty]
    private Visibility _ConsumeOrderTimesVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private ConsumeOrderTimesDto _SelectedRow;

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // Types are fetched first because each detail row takes its display name from this list. A
        // failure here or in the next request stops loading before any row is added.
        var consumeTyperesult = await _httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllAuth", null);
        if (!consumeTyperesult.Succeeded)
        {
            await ViewModelBaseExtend.ShowError(View, consumeTyperesult.Errors, "Error");
            return;
        }

        var consumeOrderresult = await _httpClient.PostAsync<List<CardConsumeOrders>>($"/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo/{SelectedConsumeOrder.AutoCode}", null);
        if (!consumeOrderresult.Succeeded)
        {
            await ViewModelBaseExtend.ShowError(View, consumeOrderresult.Errors, "Error");
            return;
        }

        foreach (var consumeOrderDetail in consumeOrderresult.Data)
        {
            // Missing counts are treated as zero, and the used count is derived from the other
            // two: OrderTimes 10 with LeftTimes 4 gives ConsumeTimes 6. ConsumeName stays null
            // when no fetched type matches the detail's TypeCode.
            var consumeOrderTimesDto = new ConsumeOrderTimesDto()
            {
                AutoCode = consumeOrderDetail.AutoCode,
                TypeCode = consumeOrderDetail.TypeCode,
                ConsumeName = consumeTyperesult.Data.FirstOrDefault(c => c.TypeCode == consumeOrderDetail.TypeCode)?.ConsumeName,
                OrderTimes = consumeOrderDetail.OrderTimes ?? 0,
                ConsumeTimes = (consumeOrderDetail.OrderTimes ?? 0) - (consumeOrderDetail.LeftTimes ?? 0),
                LeftTimes = consumeOrderDetail.LeftTimes ?? 0
            };
            this.ConsumeOrderTimes.Add(consumeOrderTimesDto);
        }

        // Counts whole calendar days and ignores time of day. A check-out three dates after
        // check-in gives 3, even if its clock time is earlier.
        var days = (SelectedConsumeOrder.CheckOutDate.Value.Date - SelectedConsumeOrder.CheckInDate.Value.Date).Days;
        foreach (var cardConsumeType in consumeTyperesult.Data)
        {
            if (!this.ConsumeOrderTimes.Any(c => c.TypeCode == cardConsumeType.TypeCode))
            {
                int? defaultAmount = cardConsumeType.DefaultAmount;
                // Types counted by stay length use the day count instead of their default amount.
                // The new row starts fully unused, so LeftTimes equals OrderTimes.
                if (cardConsumeType.CountByCheckInDay ?? false)
                {
                    defaultAmount = days;
                }
                this.ConsumeOrderTimes.Add(new ConsumeOrderTimesDto()
                {
                    AutoCode = SelectedConsumeOrder.AutoCode,
                    TypeCode = cardConsumeType.TypeCode,
                    ConsumeName = cardConsumeType.ConsumeName,
                    OrderTimes = defaultAmount,
                    ConsumeTimes = 0,
                    LeftTimes = defaultAmount
                });
            }
        }

        ConsumeOrderTimesVisibility = ConsumeOrderTimes.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    [RelayCommand]
    private async Task OkAsync()
    {
        if (await ViewModelBaseExtend.ShowConfirm(View, L.Text["是否确定要保存?"], "Question") != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }
        // The using declaration disposes this on every return path, so the loading indicator also
        // ends when a check fails.
        using var loading = ViewModelBaseExtend.ShowLoading(this, "Loading");

        if (ConsumeOrderTimes.Count == 0)
        {
            await ViewModelBaseExtend.ShowError(View, L.Text["消费单明细记录不存在,保存失败"], "Error");
            return;
        }

        foreach (var item in ConsumeOrderTimes)
        {
            // Accepts 0 to 32767 inclusive, and an empty LeftTimes passes. One out-of-range row
            // blocks the whole save.
            if (item.LeftTimes.HasValue && (item.LeftTimes < 0 || item.LeftTimes > 32767))
            {
                await ViewModelBaseExtend.ShowError(View, L.Text["剩余消费次数超出范围,保存失败"], "Error");
                return;
            }
        }

        var result = await _httpClient.PostJsonAsync<List<ConsumeOrderTimesDto>, bool>("/Api/CardConsumeOrders/AddOrUpdateConsumeOrderTimes", ConsumeOrderTimes.ToList());
        if (!result.Succeeded)
        {
            await ViewModelBaseExtend.ShowError(View, result.Errors, "Error");
            return;
        }

        this.View.Close();
    }
}
