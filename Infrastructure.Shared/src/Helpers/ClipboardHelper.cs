using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Windows 剪贴板文本（user32）
    /// </summary>
    public static class ClipboardHelper
    {
        private const uint CF_UNICODETEXT = 13;
        private const uint GMEM_MOVEABLE = 0x0002;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EmptyClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalFree(IntPtr hMem);

        /// <summary>
        /// 读取剪贴板文本，没有文本时返回空字符串
        /// </summary>
        public static string GetClipBoardText()
        {
            if (!OpenClipboard(IntPtr.Zero))
            {
                return string.Empty;
            }
            try
            {
                var handle = GetClipboardData(CF_UNICODETEXT);
                if (handle == IntPtr.Zero)
                {
                    return string.Empty;
                }
                var pointer = GlobalLock(handle);
                try
                {
                    return Marshal.PtrToStringUni(pointer) ?? string.Empty;
                }
                finally
                {
                    GlobalUnlock(handle);
                }
            }
            finally
            {
                CloseClipboard();
            }
        }

        /// <summary>
        /// 把文本写入剪贴板，成功返回 true
        /// </summary>
        public static bool SetClipBoardText(string text)
        {
            if (!OpenClipboard(IntPtr.Zero))
            {
                return false;
            }
            try
            {
                EmptyClipboard();
                var chars = (text ?? string.Empty) + "\0";
                var hMem = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)(chars.Length * 2));
                var pointer = GlobalLock(hMem);
                Marshal.Copy(chars.ToCharArray(), 0, pointer, chars.Length);
                GlobalUnlock(hMem);
                if (SetClipboardData(CF_UNICODETEXT, hMem) == IntPtr.Zero)
                {
                    GlobalFree(hMem);
                    return false;
                }
                return true;
            }
            finally
            {
                CloseClipboard();
            }
        }
    }
}
