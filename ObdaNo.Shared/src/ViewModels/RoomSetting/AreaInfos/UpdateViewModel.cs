/*
 * Drives a form for editing one area picked by Id, which must be set before the view loads. Loaded
 * fetches that area and copies it into this view model, and Ok posts the mapped fields to the
 * Update endpoint and closes the form once the server accepts them.
 */
namespace ObdaNo.Shared.ViewModels.RoomSetting.AreaInfos;

/// <summary>
/// 修改模型
/// </summary>
public partial class UpdateViewModel : ViewModelBase
{
    private readonly HttpClient httpClient;

    /// <summary>
    /// 主键Id
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 区域号
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private int? areaCode;

    /// <summary>
    /// 区域名称
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string? areaName;

    /// <summary>
    /// 备注
    /// </summary>
    [ObservableProperty]
    private string? remark;

    public UpdateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        using var loading = View.ShowLoading("Loading");
        // The Id is appended as a path segment, e.g. Id 7 gives /Api/AreaInfo/Read/7.
        var result = await httpClient.PostAsync<AreaInfo>($"{"/Api/AreaInfo/Read"}/{Id}");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            // On failure the form closes, so its unset fields are never sent under this Id.
            View.Close();
            return;
        }

        result.Data.CopyTo(this);
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading("Loading");
        // The request is built from this view model, so Id must still hold the loaded area's key.
        var model = this.MapTo<AreaInfo>();
        var result = await httpClient.PostJsonAsync<AreaInfo, int>("/Api/AreaInfo/Update", model);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            // A failed update keeps the form open with the user's edits intact.
            return;
        }

        View.Close();
    }

    private bool CanOk()
    {
        // Same rule as creating: a name is required and the code must lie in 1..254.
        return AreaName.IsNotNullOrEmpty() && AreaCode.HasValue && AreaCode.Value is > 0 and <= 254;
    }
}
