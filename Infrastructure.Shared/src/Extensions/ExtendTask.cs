using System.Threading.Tasks;

namespace Infrastructure.Shared.Extensions;

public static class ExtendTask
{
    /// <summary>
    ///获取阻塞一个任务。T是结果的类型
    /// </summary>
    /// <typeparam name="T">任务参数类型</typeparam>
    /// <param name="task">Task任务</param>
    /// <returns>Task任务结果的类型化结果</returns>
    public static T GetResult<T>(this Task<T> task)
    {
        // Blocks the caller until the task finishes. A fault rethrows the original exception
        // rather than an AggregateException.
        return task.ConfigureAwait(false).GetAwaiter().GetResult();
    }
}
