/*
 * Maps the current UI culture's text direction to a WPF FlowDirection, so layouts mirror for
 * right-to-left languages.
 */
using System.Globalization;
using System.Windows;

namespace WinWpf.Shared.Helpers;

public class FlowDirectionHelper
{
    public static FlowDirection GetFlowDirection()
    {
        if (!CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
        {
            return FlowDirection.LeftToRight;
        }
        else
        {
            return FlowDirection.RightToLeft;
        }
    }
}
