/*
 * Code-behind for the language editor view: it builds its XAML layout and, when the left-button
 * handler runs, calls CancelEdit on the LanEditor element.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// LangEditorView.xaml 的交互逻辑
/// </summary>
public partial class LangEditorView : UserControlViewBase
{
    public LangEditorView()   
    {
        InitializeComponent();
    }

    private void LangEditorView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        LanEditor.CancelEdit();
    }
}
