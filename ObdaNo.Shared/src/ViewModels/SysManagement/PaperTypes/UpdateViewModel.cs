/*
 * Edits an existing paper type. Loaded fetches the record for Id and copies its values into the
 * bound fields, and OkAsync sends the edited values back and closes the view on success. Code and
 * name must both hold non-whitespace text before OkCommand is enabled.
 */
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Views.SysManagement.PaperTypes;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Controls;
namespace ObdaNo.Shared.ViewModels.SysManagement.PaperTypes;

public partial class UpdateViewModel(HttpClient httpClient) : ViewModelBase
{
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        using var loading = View.ShowLoading();
        // Loads the record by Id, so Id must be set before the view loads; on failure the form
        // closes.
        var result = await httpClient.PostAsync<PaperType>($"/Api/PaperType/Read/{Id}", null);

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            View.Close();
            return;
        }
        result.Data.CopyTo(this);
    }

    public int Id { get; set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    string typeCode;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OkCommand))]
    string typeName;

    [ObservableProperty]
    string remark;

    /// <summary>
    /// The loading indicator is disposed when the method ends, on both the error return and the
    /// close path.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading();
        var paperType = this.MapTo<PaperType>();

        var result = await httpClient.PostJsonAsync<PaperType, int>("/Api/PaperType/UpdateX", paperType);

        // Unlike a failed load, a failed save keeps the view open so the user can retry after
        // reading the errors.
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        return TypeCode.IsNotNullOrWhiteSpace() && TypeName.IsNotNullOrWhiteSpace();
    }
}
