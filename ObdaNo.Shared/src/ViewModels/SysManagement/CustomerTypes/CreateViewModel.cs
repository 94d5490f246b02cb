/*
 * Backs a dialog that creates a customer type. The bound fields feed CanOk, which enables
 * OkCommand only when type code, type name and end time are set. OkAsync maps the fields into a
 * CustomerType and posts it to the create endpoint, then closes the view on success, or shows the
 * errors and keeps it open.
 */
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Views.SysManagement.CustomerTypes;
using System.Net.Http;
using WinWpf.Shared.Controls;
namespace ObdaNo.Shared.ViewModels.SysManagement.CustomerTypes;

public partial class CreateViewModel : ViewModelBase
{
    readonly HttpClient httpClient;
    public CreateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
        // New customer types start enabled unless the user clears the flag before confirming.
        Enabled = true;
    }
    public int Id { get; set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    string typeCode;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    string typeName;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    TimeOnly? endTime;

    [ObservableProperty]
    bool enabled;

    [ObservableProperty]
    string remark;

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading();

        var customerType = this.MapTo<CustomerType>();

        var result = await httpClient.PostJsonAsync<CustomerType, int>("/Api/CustomerType/Create", customerType);

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        // An end time is required here, as in the update dialog; remark is optional.
        return TypeCode.IsNotNullOrWhiteSpace() && TypeName.IsNotNullOrWhiteSpace() && EndTime.HasValue;
    }
}
