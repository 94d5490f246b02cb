using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.MessageBoxs
{
    /// <summary>
    /// 消息框按钮（user32 MessageBox 的 MB_ 值）
    /// </summary>
    public enum MessageBoxNativeButton : uint
    {
        OK = 0x0,
        OKCancel = 0x1,
        YesNo = 0x4,
    }

    /// <summary>
    /// 消息框图标（user32 MessageBox 的 MB_ICON 值）
    /// </summary>
    public enum MessageBoxNativeImage : uint
    {
        None = 0x0,
        Error = 0x10,
        Question = 0x20,
        Warning = 0x30,
        Information = 0x40,
    }

    /// <summary>
    /// 消息框结果（user32 MessageBox 的返回值）
    /// </summary>
    public enum MessageBoxNativeResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        Timeout = 32000,
    }

    /// <summary>
    /// 不依赖 WinForms/WPF 的原生消息框（user32 MessageBox）
    /// </summary>
    public static class MessageBoxNative
    {
        private const uint MB_SETFOREGROUND = 0x10000;
        private const uint MB_TOPMOST = 0x40000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxTimeoutW")]
        private static extern int MessageBoxTimeout(IntPtr hWnd, string text, string caption, uint type, ushort languageId, int milliseconds);

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="topMost">是否置顶</param>
        /// <param name="owner">父窗口句柄</param>
        /// <param name="autoCloseMilliseconds">自动关闭时间（毫秒），0 表示不自动关闭</param>
        public static MessageBoxNativeResult Show(string text, string caption, MessageBoxNativeButton button, MessageBoxNativeImage image, bool topMost, IntPtr owner = default, int autoCloseMilliseconds = 0)
        {
            uint type = (uint)button | (uint)image;
            if (topMost)
            {
                type |= MB_TOPMOST | MB_SETFOREGROUND;
            }
            // 0 表示一直等待用户关闭
            return (MessageBoxNativeResult)MessageBoxTimeout(owner, text, caption, type, 0, autoCloseMilliseconds);
        }
    }
}
