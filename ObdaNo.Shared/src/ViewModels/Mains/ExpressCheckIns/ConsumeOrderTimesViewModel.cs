/*
 * Loads the card consumption types from the server when the view loads and turns each one into a
 * row of ordered, consumed and remaining times. Each row's allowance is either the type's default
 * amount or the CheckInDays value, so callers set CheckInDays before Loaded runs. The rows fill
 * the bound collection, and a visibility flag is set from the row count.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Mains.ExpressCheckIns;

/// <summary>
/// 小票查看逻辑
/// </summary>
public partial class ConsumeOrderTimesViewModel : ViewModelBase
{
    private readonly HttpClient httpClient;
    [ObservableProperty] private ObservableCollection<ConsumeOrderTimesDto> consumeOrderTimes;
    [ObservableProperty] private Visibility consumeOrderTimesVisibility;

    public ConsumeOrderTimesViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
        ConsumeOrderTimes = new ObservableCollection<ConsumeOrderTimesDto>();
        ConsumeOrderTimesVisibility = Visibility.Collapsed;
    }
    public int CheckInDays { get; set; }
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // If the request fails, the errors are shown and the method returns, leaving the
        // collection unchanged.
        var consumeList = await httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllAuth");
        if (!consumeList.Succeeded)
        {
            await View.ShowError(consumeList.Errors, "Error");
            return;
        }

        // Negative day counts become 0, so per-day types get zero times rather than a negative
        // allowance.
        if (CheckInDays <= 0)
        {
            CheckInDays = 0;
        }
        foreach (CardConsumeType consume in consumeList.Data)
        {
            int? orderTimes = consume.DefaultAmount;
            // 如果需要按照入住天数判定的话，那么需要修改默认次数
            if (consume.CountByCheckInDay == true)
            {
                // For example, with CheckInDays = 3, a per-day type gets OrderTimes 3 whatever its
                // DefaultAmount is.
                orderTimes = CheckInDays;
            }
            // New rows start with nothing consumed, so LeftTimes equals OrderTimes.
            ConsumeOrderTimesDto orderTimesDto = new ConsumeOrderTimesDto()
            {
                AutoCode = 0,
                TypeCode = consume.TypeCode,
                ConsumeName = consume.ConsumeName,
                OrderTimes = orderTimes,
                ConsumeTimes = 0,
                LeftTimes = orderTimes
            };
            ConsumeOrderTimes.Add(orderTimesDto);
        }

        // This flag is Visible only when no rows were built.
        ConsumeOrderTimesVisibility = ConsumeOrderTimes.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }
    /// <summary>
    /// The toolkit generates OkCommand from this method, and it closes the hosting window.
    /// </summary>
    [RelayCommand]
    private void Ok()
    {
        ((Window)View).Close();
    }

}
