using System.Collections;
using System.Windows.Controls;
using System.Windows.Data;
using MiniExcelLibs;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace ObdaNo.Shared.Helper;

/// <summary>
/// 把 DataGrid 的可见列导出为 Excel
/// </summary>
public static class ExcelHelper
{
    /// <summary>
    /// 导出 DataGrid 当前的数据源
    /// </summary>
    public static async Task ExportExcelFromDataGrid(WinWpf.Shared.ViewModels.Base.ViewModelBase viewModel, DataGrid dataGrid)
    {
        if (await Export(dataGrid, dataGrid.ItemsSource)) await viewModel.ShowSuccess(L.Text["导出成功"]);
    }

    /// <summary>
    /// 导出 DataGrid 当前的数据源
    /// </summary>
    public static async Task ExportExcelFromDataGrid(WinWpf.Shared.ViewModels.Base.UserControlViewModelBase viewModel, DataGrid dataGrid)
    {
        if (await Export(dataGrid, dataGrid.ItemsSource)) await viewModel.ShowSuccess(L.Text["导出成功"]);
    }

    /// <summary>
    /// 按 DataGrid 的列导出给定的数据(如全部页的数据)
    /// </summary>
    public static async Task ExportExcelFromDataGridUseDatas<T>(WinWpf.Shared.ViewModels.Base.ViewModelBase viewModel, DataGrid dataGrid, IEnumerable<T> datas)
    {
        if (await Export(dataGrid, datas)) await viewModel.ShowSuccess(L.Text["导出成功"]);
    }

    /// <summary>
    /// 按 DataGrid 的列导出给定的数据(如全部页的数据)
    /// </summary>
    public static async Task ExportExcelFromDataGridUseDatas<T>(WinWpf.Shared.ViewModels.Base.UserControlViewModelBase viewModel, DataGrid dataGrid, IEnumerable<T> datas)
    {
        if (await Export(dataGrid, datas)) await viewModel.ShowSuccess(L.Text["导出成功"]);
    }

    /// <summary>
    /// 选择文件后写出; 取消时返回 false
    /// </summary>
    private static async Task<bool> Export(DataGrid dataGrid, IEnumerable? datas)
    {
        var dialog = new SaveFileDialog
        {
            Filter = "Excel(*.xlsx)|*.xlsx",
            Title = "Export Excel",
            FileName = dataGrid.ToolTip?.ToString() ?? dataGrid.Name
        };
        if (dialog.ShowDialog() != true) return false;

        // 列: 可见且能取到属性路径的列, 表头与报表一样取 Header 文字或 Header 元素的 Tag
        var columns = dataGrid.Columns
            .Where(c => c.Visibility == Visibility.Visible)
            .OrderBy(c => c.DisplayIndex)
            .Select(c => (Header: c.Header is string s ? s : c.Header is FrameworkElement fe ? fe.Tag?.ToString() : c.Header?.ToString(),
                Path: string.IsNullOrEmpty(c.SortMemberPath) ? ((c as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path : c.SortMemberPath))
            .Where(c => !string.IsNullOrEmpty(c.Path))
            .ToList();

        var rows = new List<Dictionary<string, object?>>();
        foreach (var item in datas ?? Array.Empty<object>())
        {
            var row = new Dictionary<string, object?>();
            foreach (var (header, path) in columns)
            {
                var key = string.IsNullOrEmpty(header) ? path! : header;
                while (row.ContainsKey(key)) key += " ";
                row[key] = GetValue(item, path!);
            }
            rows.Add(row);
        }

        await MiniExcel.SaveAsAsync(dialog.FileName, rows, overwriteFile: true);
        return true;
    }

    /// <summary>
    /// 按 "A.B" 形式的路径取属性值
    /// </summary>
    private static object? GetValue(object? item, string path)
    {
        foreach (var name in path.Split('.'))
        {
            if (item == null) return null;
            item = item.GetType().GetProperty(name)?.GetValue(item);
        }
        return item;
    }
}
