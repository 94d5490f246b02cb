/*
 * Gives a one-time signal: callers await Completion, the first Complete call releases them, and
 * later calls do nothing.
 */
using System.Threading.Tasks;

namespace ObdaNo.Web.Components.Manage.Models;

/// <summary>
/// 管理端首屏初始化完成信号。
/// </summary>
public sealed class ManagerInitializationState
{
    /// <summary>
    /// Awaiters resume asynchronously rather than inline inside the Complete call.
    /// </summary>
    private readonly TaskCompletionSource _completion =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Task Completion => _completion.Task;

    public void Complete() => _completion.TrySetResult();
}
