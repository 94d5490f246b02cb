/*
 * Reads one customer type by Id from the API, copies it onto this view model's bindable
 * properties, and posts the edited values back as an update. Id must be set before Loaded runs,
 * since it forms the read URL. TypeCode, TypeName and EndTime each re-check OkCommand when they
 * change, so the OK button follows CanOk as the user edits. A failed read closes the window. A
 * failed update shows the errors and leaves the window open.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Threading.Tasks;
using System.Windows;

using Application.Contracts.Dtos;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;

using Furion.Localization;
using Furion.Logging.Extensions;
using Furion.UnifyResult;

using Infrastructure.Shared.Helpers;

using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.SysManagement.CustomerTypes;

public partial class UpdateViewModel : ViewModelBase
{
    private HttpClient httpClient;

    public UpdateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;

        // Enabled starts as true; Loaded may overwrite it with the record's value when the copy
        // fills this property.
        enabled = true;

    }

    public int Id { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? typeCode;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? typeName;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private TimeOnly? endTime;

    [ObservableProperty]
    private bool enabled;

    [ObservableProperty]
    private string? remark;




    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        using var loading = View.ShowLoading();

        // The read takes no request body. The result carries Succeeded, Errors and the loaded
        // record in Data.
        var resultTemp = await httpClient.PostAsync<CustomerType>($"/Api/CustomerType/Read/{Id}", null);

        if (!resultTemp.Succeeded)
        {
            await View.ShowError(resultTemp.Errors!);
            // The window closes so the user never edits a record that failed to load.
            View.Close();
            return;
        }

        // Fills the bound properties from the loaded record, which also triggers the OK re-checks.
        ObjectCopyHelper.CopyTo(resultTemp.Data!, this);

    }


    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading();

        // Builds the update object from the current property values, so any unsaved edits are sent
        // as they stand.
        var obj = ObjectCopyHelper.MapTo<CustomerType>(this);

        
        var resultTemp = await httpClient.PostJsonAsync<CustomerType, int>("/Api/CustomerType/UpdateX", obj);

        if (!resultTemp.Succeeded)
        {
            await View.ShowError(resultTemp.Errors!);
            // The window stays open with the user's edits intact, so they can correct them and
            // press OK again.
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        // Whitespace counts as blank. For example, a TypeCode of a single space, or EndTime left
        // null, keeps OK disabled.
        return TypeCode.IsNotNullOrWhiteSpace() && TypeName.IsNotNullOrWhiteSpace() && EndTime != null;
    }
}
