/*
 * Dialog view model that creates a new card consume type. When the view loads, it asks the server
 * for the record with the highest type code and proposes the next one. OK builds a CardConsumeType
 * from the form's current values and posts it to the create endpoint, closing the dialog only when
 * the call succeeds. Changes to the type code or name re-check whether OK may run.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Z.ExtensionMethods.VB;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.ConsumeService.ConsumeTypes;

/// <summary>
/// 创建视图模型
/// </summary>
public partial class CreateViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private HttpClient httpClient;

    /// <summary>
    /// ctor
    /// </summary>
    public CreateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
        // New records start with an amount of 1, a time window covering the whole day from 00:00
        // to 23:59, and enabled set.
        defaultAmount = 1;
        startTime = new TimeOnly(0, 0);
        endTime = new TimeOnly(23, 59);
        enabled = true;
    }

    public int Id { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private byte typeCode;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string consumeName;
    
    [ObservableProperty]
    private int defaultAmount;

    [ObservableProperty]
    private bool countByCheckInDay;

    [ObservableProperty]
    private TimeOnly startTime;

    [ObservableProperty]
    private TimeOnly endTime;

    [ObservableProperty]
    private bool cardInvalidAtTimeToday;


    [ObservableProperty]
    private bool enabled;

    /// <inheritdoc />
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        //获取最大编号
        var response = await httpClient.PostAsync<CardConsumeType>("/Api/CardConsumeType/ReadMax", null);
        if (!response.Succeeded)
        {
            // On failure no code is proposed, so TypeCode keeps its default of 0 unless the user
            // enters one.
            await View.ShowError(response.Errors, "Error");
        }
        else
        {
            // A null Data means there is no existing record, so the first code is 1. Otherwise a
            // highest code of 4 proposes 5.
            TypeCode = response.Data == null ? (byte)1 : response.Data.TypeCode.Add((byte)1);
        }
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading("Loading");

        // The entity is built from this view model's current values when OK is pressed.
        var c1 = this.MapTo<CardConsumeType>();
        var response = await httpClient.PostJsonAsync<CardConsumeType, int>("/Api/CardConsumeType/Create", c1);
        if (!response.Succeeded)
        {
            await View.ShowError(response.Errors, "Error");
            // Returning here keeps the dialog open, so the user can correct the input and retry.
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        // OK is enabled only when the name has non-whitespace text. Changes to TypeCode and
        // ConsumeName re-run this check.
        return ConsumeName.IsNotNullOrWhiteSpace();
    }
}
