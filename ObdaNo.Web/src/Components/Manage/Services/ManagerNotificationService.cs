/*
 * Collects error messages raised on background threads in a lock-guarded first-in, first-out
 * queue, so the page can take them one at a time on its own thread.
 */
using System.Collections.Generic;
using System.Threading;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
///     管理端 UI 的统一消息提交。
/// </summary>
public sealed class ManagerNotificationService
{
    /// <summary>
    ///     后台线程提交的错误只进入队列，由 Blazor 组件线程读取并显示。
    /// </summary>
    private readonly Lock _syncRoot = new();
    private readonly Queue<string> _pendingErrors = new();

    /// <summary>
    ///     记录需要展示的错误消息。
    /// </summary>
    public void PublishError(string? message)
    {
        // Null, empty and whitespace-only messages are dropped.
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        lock (_syncRoot)
        {
            _pendingErrors.Enqueue(message);
        }
    }

    /// <summary>
    ///     尝试取走一条待显示错误。
    /// </summary>
    public bool TryTakeError(out string? message)
    {
        lock (_syncRoot)
        {
            // An empty queue gives false with a null message; otherwise the oldest message is
            // taken first.
            if (_pendingErrors.Count == 0)
            {
                message = null;
                return false;
            }

            message = _pendingErrors.Dequeue();
            return true;
        }
    }
}
