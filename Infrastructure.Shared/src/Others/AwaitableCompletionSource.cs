using System;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Others
{
    /// <summary>
    /// 把传入的任务字段换成一个未完成的任务，Dispose 时完成它；
    /// 其他代码 await 该字段即可等到 using 块结束。
    /// </summary>
    public sealed class AwaitableCompletionSource : IDisposable
    {
        private readonly TaskCompletionSource<bool> _source = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public AwaitableCompletionSource(ref Task task)
        {
            task = _source.Task;
        }

        public void Dispose()
        {
            _source.TrySetResult(true);
        }
    }
}
