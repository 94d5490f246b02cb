/*
 * Sets up a dialog as a yes/no alert, titled "Alert", with a red outlined warning icon shown.
 */
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using WinWpf.Shared.Controls.Dialogs.Enums;

namespace WinWpf.Shared.Controls.Dialogs.Dialogs;

/// <summary>
///     A confirmation dialog
/// </summary>
public class AlertDialog : DialogBase
{
    public AlertDialog()
    {
        Title = "Alert";
        // Yes/No buttons make the alert a confirmation prompt.
        DialogButtons = DialogButton.YesNoButtons;
        IconKind = PackIconKind.WarningOutline;
        IconBrush = Brushes.Red;
        ShowIcon = true;
    }
}
