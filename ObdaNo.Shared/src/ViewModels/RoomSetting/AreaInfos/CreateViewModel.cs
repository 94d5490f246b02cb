/*
 * Drives a form for adding an area. Loaded asks the ReadMax endpoint for an area and proposes a
 * code from it, and Ok posts the mapped fields to the Create endpoint. After a successful create
 * it runs the owner's Read callback, proposes a code again and clears name and remark, so the form
 * stays open for the next entry.
 */
namespace ObdaNo.Shared.ViewModels.RoomSetting.AreaInfos;

/// <summary>
/// 新增模型
/// </summary>
public partial class CreateViewModel : ViewModelBase
{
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

    private readonly HttpClient httpClient;

    public Func<Task> Read { get; set; }

    public CreateViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
        // Sets the field directly, so 1 is the default before Loaded runs and no change
        // notification fires.
        areaCode = 1;
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var result = await httpClient.PostAsync<AreaInfo>("/Api/AreaInfo/ReadMax");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        // No area returned gives code 1; otherwise the returned AreaCode goes through Add(1).
        AreaCode = (result.Data == null ? 1 : result.Data.AreaCode.Add(1))!;
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        using var loading = this.ShowLoading("Loading");
        var model = this.MapTo<AreaInfo>();
        var result = await httpClient.PostJsonAsync<AreaInfo, int>("/Api/AreaInfo/Create", model);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        // Read is not awaited, so its work can overlap the reload below.
        Read?.Invoke();
        await Loaded(null, null);
        // An empty name makes CanOk false, so Ok stays disabled until a new name is typed.
        AreaName = string.Empty;
        Remark = string.Empty;
    }

    private bool CanOk()
    {
        // Codes outside 1..254, e.g. 0 or 255, keep Ok disabled.
        return AreaName.IsNotNullOrEmpty() && AreaCode.HasValue && AreaCode.Value is > 0 and <= 254;
    }

    public override void Dispose()
    {
        // Clears the callback so this view model stops holding its owner's delegate.
        Read = null;
        base.Dispose();
    }
}
