using System.Windows.Controls;
using System.Windows.Data;

namespace ObdaNo.Shared.Helper;

/// <summary>
/// PasswordBox 的可绑定密码：helper:PasswordBoxHelper.Password="{Binding Password}"
/// </summary>
public static class PasswordBoxHelper
{
    public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

    static PasswordBoxHelper()
    {
        // 输入的密码写回绑定 (只对绑定了 Password 的 PasswordBox)
        EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(PasswordBox_PasswordChanged));
    }

    public static string GetPassword(DependencyObject element) => (string)element.GetValue(PasswordProperty);

    public static void SetPassword(DependencyObject element, string value) => element.SetValue(PasswordProperty, value);

    private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var value = e.NewValue as string ?? string.Empty;
        if (d is PasswordBox passwordBox && passwordBox.Password != value)
        {
            passwordBox.Password = value;
        }
    }

    private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        if (BindingOperations.GetBindingExpression(passwordBox, PasswordProperty) != null && GetPassword(passwordBox) != passwordBox.Password)
        {
            SetPassword(passwordBox, passwordBox.Password);
        }
    }
}
