/*
 * Configures a WinForms ReportViewer hosted in WPF and loads RDLC reports into it, shaping them to
 * match a WPF DataGrid. Loaded sets print layout and full-page zoom, hooks Ctrl+wheel zooming,
 * applies the injected messages and refreshes; Dispose unhooks the handler and disposes the local
 * report and the viewer. InitReport reads the report file under the application base directory and
 * rewrites its column widths from the grid's column visibility. It then passes header labels and
 * visibility flags as report parameters and binds the data under the grid's name. The public setup
 * methods return the instance so calls can be chained, and each one dereferences ReportViewer, so
 * it must be assigned first.
 */
using ObdaNo.Shared.ViewModels.Base;
using Microsoft.Reporting.WinForms;
using System.Collections;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Z.ExtensionMethods.VB;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace ObdaNo.Shared.ViewModels.ReportViewer;

/// <summary>
/// The injected messages object is not used until Loaded, where it becomes the viewer's Messages.
/// </summary>
public class WpfReportViewerViewModel(ReportViewerMessages reportViewerMessages) : ViewModelBase
{
    public Microsoft.Reporting.WinForms.ReportViewer ReportViewer { get; set; }

    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        var rv = ReportViewer;
        rv.SetDisplayMode(DisplayMode.PrintLayout);
        rv.ZoomMode = ZoomMode.FullPage;
        rv.MouseWheel += ReportViewer_MouseWheel;

        rv.Messages = reportViewerMessages;
        rv.RefreshReport();

        return Task.CompletedTask;
    }

    private void ReportViewer_MouseWheel(object? sender, MouseEventArgs e)
    {
        if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) return;
        var rv = ReportViewer;
        // The zoom mode is switched to Percent because, while it stays FullPage, a changed
        // ZoomPercent would not drive the zoom.
        rv.ZoomMode = ZoomMode.Percent;
        // Each unit of wheel delta adds 0.1 percent, so a delta of 120 from 100 percent gives 112.
        // Negative deltas zoom out, but never below 40, and the int cast drops any fraction.
        var p = rv.ZoomPercent + e.Delta * 0.1;
        if (p < 40)
            p = 40;
        rv.ZoomPercent = (int)p;
    }

    public override void Dispose()
    {
        var rv = ReportViewer;
        //释放时候，取消事件注册
        rv.MouseWheel -= ReportViewer_MouseWheel;
        // The local report is disposed before the viewer that owns it.
        rv.LocalReport.Dispose();
        rv.Dispose();

        base.Dispose();
    }

    /// <summary>
    /// 加载报表定义
    /// </summary>
    /// <param name="reportPath"></param>
    /// <returns></returns>
    public WpfReportViewerViewModel LoadReportDefinition(string reportPath)
    {
        // The path is joined by plain concatenation, so the argument must be relative to the base
        // directory. If the file is missing, the call returns without changing the loaded
        // definition.
        reportPath = AppContext.BaseDirectory + reportPath;
        if (!File.Exists(reportPath))
        {
            return this;
        }
        using FileStream fs = new(reportPath, FileMode.Open, FileAccess.Read);
        ReportViewer.LocalReport.LoadReportDefinition(fs);
        return this;
    }

    public WpfReportViewerViewModel InitReportFromDataGrid(string reportPath, DataGrid dataGrid)
    {
        return InitReport(reportPath, dataGrid);
    }

    public WpfReportViewerViewModel InitReportFromDataGridUseDatas(string reportPath, DataGrid dataGrid, IEnumerable dataSource)
    {
        return InitReport(reportPath, dataGrid, false, dataSource);
    }

    public WpfReportViewerViewModel InitReport(string reportPath, DataGrid dataGrid, bool isUseDataGridItemsSource = true, IEnumerable dataSource = null)
    {
        reportPath = AppContext.BaseDirectory + reportPath;
        if (!File.Exists(reportPath))
        {
            return this;
        }
        var rv = ReportViewer;

        var xmlDocument = new XmlDocument();
        xmlDocument.Load(reportPath);
        XmlNamespaceManager nsManager = new XmlNamespaceManager(xmlDocument.NameTable);
        // 声明并绑定 XML 命名空间
        nsManager.AddNamespace("ns", "http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition");
        //节点对象 
        XmlNode columnsNode = xmlDocument.SelectSingleNode("//ns:TablixColumns", nsManager);
        // Only the first TablixColumns and TablixCells in the document are read, and cell i is
        // paired with column i. The first TablixCells belongs to the first row, so its cells are
        // taken as the header.
        XmlNode cellsNode = xmlDocument.SelectSingleNode("//ns:TablixCells", nsManager);


        List<TablixColumn> columnList = [];
        for (int i = 0; i < columnsNode.ChildNodes.Count; i++)
        {
            // A header expression such as =Parameters!Price.Value becomes Price. That name is
            // later matched against the grid columns' SortMemberPath.
            string value = cellsNode.ChildNodes[i].SelectSingleNode(".//ns:Value", nsManager).InnerText
                .Replace("=Parameters!", "", StringComparison.OrdinalIgnoreCase)
                .Replace(".Value", "", StringComparison.OrdinalIgnoreCase);
            // Widths are assumed to be in centimetres, so 2.5cm parses as 2.5.
            float width = columnsNode.ChildNodes[i].SelectSingleNode(".//ns:Width", nsManager).InnerText
                .Replace("cm", "", StringComparison.OrdinalIgnoreCase)
                .ToFloat(CultureInfo.InvariantCulture);
            columnList.Add(new TablixColumn(value, width));
        }
        //节点对象
        List<string> reportParametersNames = [];
        foreach (XmlNode node in xmlDocument.SelectSingleNode("//ns:ReportParameters", nsManager).ChildNodes)
        {
            var name = node.Attributes["Name"].Value;
            reportParametersNames.Add(name);
        }
        //设置参数
        List<Microsoft.Reporting.WinForms.ReportParameter> lrp = [];

        foreach (DataGridColumn column in dataGrid.Columns)
        {
            string name = column.SortMemberPath;
            // The label is the header text if the header is a string. For an element header it is
            // the element's Tag, and otherwise the header's ToString.
            string label = column.Header is string s ? s : column.Header is FrameworkElement fe ? fe.Tag?.ToString() : column.Header?.ToString();
            bool visible = column.Visibility == Visibility.Visible;
            // A report parameter that shares the column's sort path receives the column's label.
            if (reportParametersNames.Exists(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(name, label));
            if (reportParametersNames.Exists(n => n.Equals(name + "Visibility", StringComparison.OrdinalIgnoreCase)))
            {
                var column1 = columnList.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (column1 != null)
                    column1.Visibility = visible;
                // The Name+Visibility parameter carries True when the grid column is not visible.
                lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(name + "Visibility", (!visible).ToString()));
            }

        }
        // A parameter named after the DataGrid gets the grid's tooltip text, falling back to the
        // grid's name.
        if (reportParametersNames.Exists(n => n.Equals(dataGrid.Name, StringComparison.OrdinalIgnoreCase)))
            lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(dataGrid.Name, dataGrid.ToolTip?.ToString() ?? dataGrid.Name));


        //重新设置列宽度
        //获取不可见的列
        List<TablixColumn> tblws = columnList.Where(c => !c.Visibility).ToList();
        if (tblws.Count != 0)
        {
            //获取不可见的列宽之和
            float columnsWidth = tblws.Sum(c => c.Width);
            //获取可见的列
            var columns = columnList.Where(c => c.Visibility).ToList();
            //将不可见的列宽分别加到可见列里
            foreach (var t in columns)
            {
                // Hidden width is shared out evenly. For widths 3, 3 and 4 with the third hidden,
                // each visible column gains 2, giving 5, 5 and 0.
                t.Width += columnsWidth / columns.Count;
            }
            //设置不可见的列宽为0
            foreach (var t in tblws)
            {
                t.Width = 0;
            }
        }
        //最后一列减去scrollbar
        var sum = columnList.Sum(c => c.Width);
        //scrollBarWidth
        float scrollBarWidth = (float)(sum - 16.9);
        //减去scrollbar
        columnList.Last().Width = (columnList.Last().Width - scrollBarWidth);//最后一列数据可能不足,所以在数据定义最后追加一列

        //拼接新的tablixcolumns 节点
        StringBuilder sb02 = new();
        foreach (var column in columnList)
        {
            sb02.AppendLine($"""
                              <TablixColumn>
                                                <Width>{column.Width.ToString(CultureInfo.InvariantCulture)}cm</Width>
                                              </TablixColumn>
                              """);
        }
        // The whole TablixColumns content is replaced, one TablixColumn per original column, so
        // the column count is unchanged.
        columnsNode.InnerXml = sb02.ToString();
        //设置fgrid数据源,参数和对应宽度后再设置报表定义
        try
        {
            using var ms = new MemoryStream();
            // The edited document is written into memory and the stream is rewound to the start so
            // the viewer reads the whole definition.
            new XmlSerializer(typeof(XmlDocument)).Serialize(ms, xmlDocument);
            ms.Position = 0;
            rv.LocalReport.LoadReportDefinition(ms);
            // Parameters are set after the definition loads because they must exist in the loaded
            // report.
            rv.LocalReport.SetParameters(lrp);

            // The data source is named after the DataGrid, so the report's dataset must have the
            // same name.
            SetDataSource(dataGrid.Name, isUseDataGridItemsSource ? dataGrid.ItemsSource : dataSource);
        }
        catch (Exception ex)
        {
            // Errors are logged before rethrowing, so the caller still sees the failure.
            Serilog.Log.Logger.Error(ex.ToString());
            throw;
        }

        return this;
    }

    /// <summary>
    /// 从datagrid中读取参数名称和列visibility属性，设置给report viewer，并应用
    /// </summary>
    /// <param name="dataGrid"></param>
    /// <returns></returns>
    public WpfReportViewerViewModel SetParametersFromDataGrid(DataGrid dataGrid)
    {
        var rv = ReportViewer;
        // Parameters are looked up in the currently loaded definition, so a report must already be
        // loaded. Unlike InitReport, this leaves column widths untouched.
        var rpic = rv.LocalReport.GetParameters();
        List<Microsoft.Reporting.WinForms.ReportParameter> lrp = [];
        foreach (DataGridColumn column in dataGrid.Columns)
        {
            string name = column.SortMemberPath;
            string label = column.Header is string s ? s : column.Header is FrameworkElement fe ? fe.Tag?.ToString() : column.Header?.ToString();
            bool visible = column.Visibility == Visibility.Visible;
            if (rpic[name] != null)
                lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(name, label));
            if (rpic[name + "Visibility"] != null)
                lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(name + "Visibility", (!visible).ToString()));
        }
        if (rpic[dataGrid.Name] != null)
            lrp.Add(new Microsoft.Reporting.WinForms.ReportParameter(dataGrid.Name, dataGrid.ToolTip?.ToString() ?? dataGrid.Name));
        rv.LocalReport.SetParameters(lrp);
        return this;
    }

    public WpfReportViewerViewModel SetParameters(IEnumerable<Microsoft.Reporting.WinForms.ReportParameter> parameters)
    {
        ReportViewer.LocalReport.SetParameters(parameters);
        return this;
    }


    public WpfReportViewerViewModel SetDataSource(string name, IEnumerable dataSourceValue)
    {
        var rv = ReportViewer;
        // Existing sources are cleared, so the report is left with exactly one data source.
        rv.LocalReport.DataSources.Clear();
        rv.LocalReport.DataSources.Add(new ReportDataSource(name, dataSourceValue));
        return this;
    }
}
/// <summary>
/// Holds one report column: the name parsed from the header cell, its width in centimetres, and a
/// visibility flag that InitReport overwrites from the grid.
/// </summary>
public class TablixColumn(string name, float width, bool visibility = true)
{
    public string Name { get; set; } = name;
    public float Width { get; set; } = width;
    public bool Visibility { get; set; } = visibility;

}
