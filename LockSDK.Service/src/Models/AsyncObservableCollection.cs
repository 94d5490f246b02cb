/*
 * An ObservableCollection that raises its CollectionChanged and PropertyChanged events on the
 * synchronization context captured when the instance was created. Each override compares the
 * current context with the captured one. On the same context it raises the event directly.
 * Otherwise it marshals the raise through Send, which blocks the calling thread until the handlers
 * have run on the captured context.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading;
namespace LockSDK.Service.Models;

public class AsyncObservableCollection<T> : ObservableCollection<T>
{
    /// <summary>
    /// 创建集合时所在线程的同步上下文
    /// </summary>
    private readonly SynchronizationContext? _synchronizationContext = SynchronizationContext.Current;

    public AsyncObservableCollection() {}

    public AsyncObservableCollection(IEnumerable<T> list) : base(list) { }

    /// <summary>
    /// 重写集合改变方法
    /// </summary>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // This is a reference comparison, so a collection created without a context raises
        // directly on any thread that also has none.
        if (SynchronizationContext.Current == _synchronizationContext)
        {
            RaiseCollectionChanged(e);
        }
        else
        {
            _synchronizationContext!.Send(RaiseCollectionChanged, e);
        }
    }
    /// <summary>
    /// 方法包装一下
    /// </summary>
    private void RaiseCollectionChanged(object? param)
    {
        // Send carries an object state, so the args are cast back before calling the base.
        base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param!);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (SynchronizationContext.Current == _synchronizationContext)
        {
            RaisePropertyChanged(e);
        }
        else
        {
            _synchronizationContext!.Send(RaisePropertyChanged, e);
        }
    }
    /// <summary>
    /// 方法包装一下
    /// </summary>
    private void RaisePropertyChanged(object? param)
    {
        base.OnPropertyChanged((PropertyChangedEventArgs)param!);
    }
}
