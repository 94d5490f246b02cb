using System;
using System.Windows;
using System.Windows.Interop;
using Infrastructure.Shared.MessageBoxs;

namespace WinWpf.Base.Shared.Helpers;

/// <summary>
/// 标准的 MessageBox 封装 (WPF 窗口作所有者，可选自动关闭)
/// </summary>
public static class MessageBoxX
{
    /// <summary>
    /// 资讯 MessageBox 包含确定按钮；autoCloseTime 毫秒，null 或 0 表示不自动关闭
    /// </summary>
    public static MessageBoxNativeResult ShowInformation(string text, Window? owner = null, int? autoCloseTime = null)
    {
        return MessageBoxNativeX.ShowInformation(text, Handle(owner), autoCloseTime ?? 0);
    }

    /// <summary>
    /// 错误 MessageBox 包含确定按钮；autoCloseTime 毫秒，null 或 0 表示不自动关闭
    /// </summary>
    public static MessageBoxNativeResult ShowError(string text, Window? owner = null, int? autoCloseTime = null)
    {
        return MessageBoxNativeX.ShowError(text, Handle(owner), autoCloseTime ?? 0);
    }

    /// <summary>
    /// 判断 MessageBox 包含是、否按钮，返回 true 表示确认
    /// </summary>
    public static bool ShowConfirm(string text, Window? owner = null)
    {
        return MessageBoxNativeX.ShowConfirm(text, Handle(owner));
    }

    private static IntPtr? Handle(Window? owner) => owner == null ? null : new WindowInteropHelper(owner).Handle;
}
