/*
 * Dialog view model that edits an existing card consume type, chosen by Id. When the view loads,
 * the record is read from the server by Id and copied into the observable properties. OK builds a
 * CardConsumeType from those values and posts it to the update endpoint, closing the dialog only
 * on success. Id must be set before the view loads, because it forms part of the read address.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Application.Contracts.Dtos;
using ObdaNo.Domain.Model.Entities;
using Furion.UnifyResult;
using Microsoft.Extensions.DependencyInjection;
using Z.ExtensionMethods.VB;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.ConsumeService.ConsumeTypes;

/// <summary>
/// 修改视图模型
/// </summary>
public partial class UpdateViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private HttpClient httpClient;

    /// <summary>
    /// ctor
    /// </summary>
    public UpdateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
        // These defaults match the create dialog, and a successful load overwrites them with the
        // stored record.
        defaultAmount = 1;
        startTime = new TimeOnly(0, 0);
        endTime = new TimeOnly(23, 59);
        enabled = true;
    }

    //加载数据
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // The loading indicator stays up until Loaded returns, on every path, because using
        // disposes it.
        using var loading = View.ShowLoading("Loading");

        // For example, an Id of 7 posts to /Api/CardConsumeType/Read/7.
        var response = await httpClient.PostAsync<CardConsumeType>($"{"/Api/CardConsumeType/Read"}/{Id}", null);
        if (!response.Succeeded)
        {
            await View.ShowError(response.Errors, "Error");
            // On failure the form closes, so its defaults are never sent under this Id.
            View.Close();
            return;
        }

        // The loaded record fills the form, so the user edits the stored values.
        response.Data.CopyTo(this);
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
    
    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading("Loading");

        // The payload carries the form's values as they stand when OK is pressed.
        var c1 = this.MapTo<CardConsumeType>();
        var response = await httpClient.PostJsonAsync<CardConsumeType, int>("/Api/CardConsumeType/UpdateX", c1);
        if (!response.Succeeded)
        {
            await View.ShowError(response.Errors, "Error");
            // The dialog stays open on failure, so the edits are not lost and can be resubmitted.
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        // As with creation, OK requires a name with non-whitespace text.
        return ConsumeName.IsNotNullOrWhiteSpace();
    }
}
