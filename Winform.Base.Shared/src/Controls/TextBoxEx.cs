/*
 * Text box that paints a light-gray placeholder hint while it is empty.
 */
namespace Winform.Base.Shared.Controls;

public class TextBoxEx:TextBox
{
    /// <summary>
    /// TextBox占位符
    /// </summary>
    public string PlaceHolder { get; set; }
    
    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        // Painting runs only after the base handler, so the hint lands on top of what Windows
        // drew. Nothing is drawn while Text has any characters or while PlaceHolder is null or
        // empty.
        if (m.Msg == (int)0x000F/*WM_PAINT*/ || m.Msg == (int)0x0133/*WM_CTLCOLOREDIT*/)
        {
            WmPaint(ref m);
        }
    }

    private void WmPaint(ref Message m)
    {
        using var gh = Graphics.FromHwnd(Handle);
        if (!string.IsNullOrEmpty(PlaceHolder) && string.IsNullOrEmpty(Text))
        {
            using var brush = new SolidBrush(Color.LightGray);
            gh.DrawString(PlaceHolder, Font, brush, 0, 0);
        }
    }
}
