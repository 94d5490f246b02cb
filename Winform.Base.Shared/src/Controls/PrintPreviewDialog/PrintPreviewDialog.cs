using System.Drawing.Printing;

namespace Winform.Base.Shared.Controls.PrintPreviewDialog;

/// <summary>
/// 打印预览窗口：预览 Document，点“打印”返回 DialogResult.OK，关闭窗口返回 Cancel
/// </summary>
public class PrintPreviewDialog : Form
{
    private readonly PrintPreviewControl _preview = new() { Dock = DockStyle.Fill };

    public PrintPreviewDialog()
    {
        var print = new Button { Text = "打印", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        Controls.Add(_preview);
        Controls.Add(print);
        AcceptButton = print;
        Text = "打印预览";
        WindowState = FormWindowState.Maximized;
    }

    public PrintDocument? Document
    {
        get => _preview.Document;
        set => _preview.Document = value;
    }
}
