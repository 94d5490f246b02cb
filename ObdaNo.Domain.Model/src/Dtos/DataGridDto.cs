using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Domain.Model.Dtos;

/// <summary>
/// 表格行的基类: the row's check box.
/// </summary>
public partial class DataGridDto : ObservableObject
{
    /// <summary>
    /// 选中
    /// </summary>
    [ObservableProperty]
    private bool isChecked;
}
