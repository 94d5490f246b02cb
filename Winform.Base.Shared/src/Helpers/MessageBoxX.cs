/*
 * Wraps MessageBox.Show in dialogs with fixed captions for information, error, warning, yes/no
 * questions and yes/no confirmations. The three OK-only variants can close themselves. They start
 * a background task that waits for the requested delay plus half a second, finds a top-level
 * window by its caption text and posts WM_CLOSE to it through the two user32 imports. Every method
 * that takes an owner marshals the call onto the owner's UI thread when the owner is a Control
 * created on another thread, so worker threads can call them.
 */
using System.Runtime.InteropServices;

namespace Winform.Base.Shared.Helpers
{

    /// <summary>
    /// 标准的Messagebox封装
    /// </summary>
    public static class MessageBoxX
    {
        /// <summary>
        /// Win32 window message that asks a window to close; it is posted to the dialog found by
        /// its caption.
        /// </summary>
        public const Int32 WM_CLOSE = 0x0010;

        /// <summary>
        /// Called with a null class name, so only the window title is matched; it returns
        /// IntPtr.Zero when no top-level window has that title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        /// <summary>
        /// PostMessage queues the message and returns without waiting, so the timer task does not
        /// block on the dialog's thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public extern static Int32 PostMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 资讯 MessageBox 包含确定按钮，可选自动关闭
        /// </summary>
        /// <param name="text">消息内容</param>
        /// <param name="owner">父窗体</param>
        /// <param name="autoCloseTime">自动关闭时间（毫秒）。null或0表示不自动关闭</param>
        /// <returns></returns>
        public static DialogResult ShowInformation(string text, IWin32Window? owner = null, int? autoCloseTime = null)
        {
            // The close timer starts before the dialog is shown, and null, zero and negative times
            // skip it. Example: 3000 ms posts WM_CLOSE after about 3500 ms. The task is not
            // awaited, so this method blocks only on the dialog itself.
            if (autoCloseTime.HasValue && autoCloseTime.Value > 0)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(autoCloseTime.Value + 500); // 0.5秒
                    // Exceptions from the lookup or the post are swallowed, because nothing
                    // observes the task's result.
                    try
                    {
                        // The lookup matches the caption "Information" alone, so it finds
                        // whichever top-level window with that exact title FindWindow returns,
                        // which need not be the box this call opened. If no such window remains,
                        // nothing is posted.
                        var ptr = FindWindow(null, "Information");
                        if (ptr != IntPtr.Zero)
                        {
                            PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }

            if (owner != null)
            {
                var f = owner as Control;
                // An owner that is not a Control makes f null here and the dialog is shown directly;
                // an owner created on another thread is marshalled onto its UI thread before the dialog is shown.
                return f != null && f.InvokeRequired ? f.Invoke<DialogResult>(() =>
                {
                    return MessageBox.Show(owner, text, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }) : MessageBox.Show(owner, text, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // Without an owner the box is shown on the calling thread, with no marshalling.
                return MessageBox.Show(text, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 错误 MessageBox 包含确定按钮，可选自动关闭
        /// </summary>
        /// <param name="text">消息内容</param>
        /// <param name="owner">父窗体</param>
        /// <param name="autoCloseTime">自动关闭时间（毫秒）。null或0表示不自动关闭</param>
        /// <returns></returns>
        public static DialogResult ShowError(string text, IWin32Window? owner = null, int? autoCloseTime = null)
        {
            // Same close timer as ShowInformation, keyed to "Error". The caption given to
            // FindWindow must stay equal to the caption passed to MessageBox.Show, or the box is
            // never found.
            if (autoCloseTime.HasValue && autoCloseTime.Value > 0)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(autoCloseTime.Value + 500); // 0.5秒
                    try
                    {
                        var ptr = FindWindow(null, "Error");
                        if (ptr != IntPtr.Zero)
                        {
                            PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }

            if (owner != null)
            {
                var f = owner as Control;
                // Owner handling matches ShowInformation: a Control owner on another thread gets
                // the dialog through Invoke, and any other owner is used directly.
                return f != null && f.InvokeRequired ? f.Invoke<DialogResult>(() =>
                {
                    return MessageBox.Show(owner, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }) : MessageBox.Show(owner, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                return MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 警告 MessageBox 包含确定按钮，可选自动关闭
        /// </summary>
        /// <param name="text">消息内容</param>
        /// <param name="owner">父窗体</param>
        /// <param name="autoCloseTime">自动关闭时间（毫秒）。null或0表示不自动关闭</param>
        /// <returns></returns>
        public static DialogResult ShowWarning(string text, IWin32Window? owner = null, int? autoCloseTime = null)
        {
            // Same close timer, keyed to "Warning"; the delay and caption rules are the same as in
            // ShowError.
            if (autoCloseTime.HasValue && autoCloseTime.Value > 0)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(autoCloseTime.Value + 500); // 0.5秒

                    try
                    {
                        var ptr = FindWindow(null, "Warning");
                        if (ptr != IntPtr.Zero)
                        {
                            PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        }

                    }
                    catch (Exception)
                    {
                    }
                });
            }

            if (owner != null)
            {
                var f = owner as Control;
                return f != null && f.InvokeRequired ? f.Invoke<DialogResult>(() =>
                {
                    return MessageBox.Show(owner, text, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }) : MessageBox.Show(owner, text, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                return MessageBox.Show(text, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 询问 MessageBox 包含确定、取消按钮
        /// </summary>
        /// <param name="text"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static DialogResult ShowQuestion(string text, IWin32Window? owner = null)
        {
            // There is no auto-close here. The result is DialogResult.Yes or DialogResult.No,
            // returned through Invoke when the call is marshalled.
            if (owner != null)
            {
                var f = owner as Control;
                return f != null && f.InvokeRequired ? f.Invoke<DialogResult>(() =>
                {
                    return MessageBox.Show(owner, text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }) : MessageBox.Show(owner, text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            else
            {
                return MessageBox.Show(text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
        }
        /// <summary>
        /// 判断 MessageBox 包含确认、取消按钮返回 true 表示确认，false 表示取消
        /// </summary>
        /// <param name="text"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool ShowConfirm(string text, IWin32Window? owner = null)
        {
            // Reduces the Yes/No box to a bool: any result other than Yes gives false.
            if (owner != null)
            {
                var f = owner as Control;
                // The comparison runs inside the invoked delegate, so the bool rather than the
                // DialogResult is returned across threads.
                return f != null && f.InvokeRequired ? f.Invoke<bool>(() =>
                {
                    return MessageBox.Show(owner, text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                }) : MessageBox.Show(owner, text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            else
            {
                return MessageBox.Show(text, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
        }

    }


}
