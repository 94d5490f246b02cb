// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (a WinForms control): on RefreshReport it shows
// the rows of its report's first data source in a grid (one column per item property) under a caption
// with the parameter values. It renders no report layout.
using System.ComponentModel;

namespace Microsoft.Reporting.WinForms;

public enum DisplayMode
{
    PrintLayout
}

public enum ZoomMode
{
    FullPage,
    Percent
}

public class ReportViewer : Control
{
    private readonly Label caption = new() { Dock = DockStyle.Top, AutoSize = true };
    private readonly DataGridView grid = new()
    {
        Dock = DockStyle.Fill,
        ReadOnly = true,
        AllowUserToAddRows = false,
        AllowUserToDeleteRows = false,
    };
    private ZoomMode zoomMode;
    private int zoomPercent = 100;

    public ReportViewer()
    {
        // The grid fills what the caption leaves; wheel events over the grid reach the viewer's MouseWheel.
        Controls.Add(grid);
        Controls.Add(caption);
        grid.MouseWheel += (_, e) => OnMouseWheel(e);
    }

    public LocalReport LocalReport { get; } = new();

    public IReportViewerMessages? Messages { get; set; }

    public void SetDisplayMode(DisplayMode mode)
    {
        // The stand-in shows one layout (the rows in a grid) whatever the mode.
    }

    /// <summary>FullPage shows the grid at its normal size; Percent scales it by ZoomPercent.</summary>
    public ZoomMode ZoomMode
    {
        get => zoomMode;
        set { zoomMode = value; ApplyZoom(); }
    }

    public int ZoomPercent
    {
        get => zoomPercent;
        set { zoomPercent = value; ApplyZoom(); }
    }

    public void RefreshReport()
    {
        caption.Text = string.Join("   ", LocalReport.Parameters.Select(p => $"{p.Name}: {p.Value}"));
        grid.Rows.Clear();
        grid.Columns.Clear();
        var rows = LocalReport.DataSources.FirstOrDefault()?.Value;
        if (rows == null) return;
        PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(rows);
        if (properties.Count == 0) return;
        foreach (PropertyDescriptor p in properties)
            grid.Columns.Add(p.Name, p.DisplayName);
        foreach (var item in rows)
            grid.Rows.Add(properties.Cast<PropertyDescriptor>().Select(p => p.GetValue(item)).ToArray());
        ApplyZoom();
    }

    private void ApplyZoom()
    {
        float percent = zoomMode == ZoomMode.Percent && zoomPercent > 0 ? zoomPercent : 100;
        grid.Font = new Font(Font.FontFamily, Font.Size * percent / 100);
    }
}
