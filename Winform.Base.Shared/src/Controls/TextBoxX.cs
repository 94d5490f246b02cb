/*
 * Text box that draws its own one-pixel border in BorderColor over the non-client frame. WndProc
 * paints that frame after every WM_NCPAINT. The BorderColor setter and OnSizeChanged both call
 * RedrawWindow with the frame flag, so a new color or size is painted at once.
 */
using System.Runtime.InteropServices;

namespace Winform.Base.Shared.Controls;

public class TextBoxX : TextBox
{
    private const int WM_NCPAINT = 0x0085;
    private const uint RDW_INVALIDATE = 0x0001;
    private const uint RDW_IUPDATENOW = 0x0100;
    private const uint RDW_FRAME = 0x0400;

    private Color bs = Color.FromArgb(122, 122, 122);

    public TextBoxX()
    {
        DoubleBuffered = true;
    }

    public Color BorderColor
    {
        get => bs;
        set
        {
            bs = value;
            RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATENOW | RDW_FRAME);
        }
    }

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        if (m.Msg == WM_NCPAINT)
        {
            // Setting BorderColor to Transparent turns the custom border off, and the border is
            // only drawn for FixedSingle, leaving other styles to Windows.
            if (BorderColor != Color.Transparent && BorderStyle == BorderStyle.FixedSingle)
            {
                var hDC = GetWindowDC(Handle);
                using (var Graph = Graphics.FromHdcInternal(hDC))
                {
                    using (Pen p = new Pen(BorderColor))
                    {
                        // DrawRectangle covers width+1 by height+1 pixels, so subtracting one
                        // keeps the edge inside the window; a 100x23 box gets a rectangle from
                        // (0,0) to (99,22).
                        Graph.DrawRectangle(p, new Rectangle(0, 0, Width - 1, Height - 1));
                    }
                }

                ReleaseDC(Handle, hDC);
            }
        }
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("user32.dll")]
    private static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprc, IntPtr hrgn, uint flags);

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATENOW | RDW_FRAME);
    }
}
