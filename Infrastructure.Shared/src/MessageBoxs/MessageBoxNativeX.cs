using Infrastructure.Shared.Helpers;
using System;

namespace Infrastructure.Shared.MessageBoxs
{
    /// <summary>
    /// 常用原生消息框封装
    /// </summary>
    public static class MessageBoxNativeX
    {
        /// <summary>
        /// 错误 MessageBox 包含确定按钮
        /// </summary>
        public static MessageBoxNativeResult ShowError(string text, IntPtr? owner = null, int autoCloseTime = 0)
        {
            return MessageBoxNative.Show(text, "Error", MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true, owner ?? IntPtr.Zero, autoCloseTime);
        }

        /// <summary>
        /// 资讯 MessageBox 包含确定按钮，可选自动关闭（毫秒，0 表示不自动关闭）
        /// </summary>
        public static MessageBoxNativeResult ShowInformation(string text, IntPtr? owner = null, int autoCloseTime = 0)
        {
            return MessageBoxNative.Show(text, "Information", MessageBoxNativeButton.OK, MessageBoxNativeImage.Information, true, owner ?? IntPtr.Zero, autoCloseTime);
        }

        /// <summary>
        /// 警告 MessageBox 包含确定按钮
        /// </summary>
        public static MessageBoxNativeResult ShowWarning(string text, IntPtr? owner = null, int autoCloseTime = 0)
        {
            return MessageBoxNative.Show(text, "Warning", MessageBoxNativeButton.OK, MessageBoxNativeImage.Warning, true, owner ?? IntPtr.Zero, autoCloseTime);
        }

        /// <summary>
        /// 确认 MessageBox 包含是、否按钮，返回 true 表示确认
        /// </summary>
        public static bool ShowConfirm(string text, IntPtr? owner = null)
        {
            return MessageBoxNative.Show(text, "Question", MessageBoxNativeButton.YesNo, MessageBoxNativeImage.Question, true, owner ?? IntPtr.Zero) == MessageBoxNativeResult.Yes;
        }

        /// <summary>
        /// 带链接的警告：显示内容和链接，选“是”（copyText）时把链接复制到剪贴板
        /// </summary>
        public static void ShowWarningWithLink(string text, string link, string caption, string copyText)
        {
            var result = MessageBoxNative.Show($"{text}\r\n\r\n{link}\r\n\r\n{copyText}?", caption, MessageBoxNativeButton.YesNo, MessageBoxNativeImage.Warning, true);
            if (result == MessageBoxNativeResult.Yes)
            {
                ClipboardHelper.SetClipBoardText(link);
            }
        }
    }
}
