namespace ObdaNo.Shared.Helper;

/// <summary>
/// 窗口内嵌对话框帮助类：XAML 里用 DialogHelper.IsDialog="True" 标记的元素开始时隐藏，Open 显示，Close 隐藏
/// </summary>
public static class DialogHelper
{
    public static readonly DependencyProperty IsDialogProperty =
        DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(DialogHelper), new PropertyMetadata(false, OnIsDialogChanged));

    public static bool GetIsDialog(DependencyObject element) => (bool)element.GetValue(IsDialogProperty);

    public static void SetIsDialog(DependencyObject element, bool value) => element.SetValue(IsDialogProperty, value);

    /// <summary>
    /// 已标记的对话框 (弱引用，窗口关闭后可回收)
    /// </summary>
    private static readonly List<WeakReference<UIElement>> Dialogs = [];

    private static void OnIsDialogChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is UIElement element && (bool)e.NewValue)
        {
            element.Visibility = Visibility.Collapsed;
            Dialogs.Add(new WeakReference<UIElement>(element));
        }
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    public static void Open() => SetVisibility(Visibility.Visible);

    /// <summary>
    /// 关闭对话框
    /// </summary>
    public static void Close() => SetVisibility(Visibility.Collapsed);

    /// <summary>
    /// 关闭对话框命令 (XAML: Command="{x:Static helper:DialogHelper.CloseCommand}")
    /// </summary>
    public static RelayCommand CloseCommand { get; } = new(Close);

    private static void SetVisibility(Visibility visibility)
    {
        Dialogs.RemoveAll(d => !d.TryGetTarget(out _));
        foreach (var dialog in Dialogs)
        {
            if (dialog.TryGetTarget(out var element))
            {
                element.Visibility = visibility;
            }
        }
    }
}
