/*
 * Base for view models that hold their view only through a weak reference and expose async
 * lifecycle hooks. Loaded and Closing complete at once, while Closed runs Dispose, which drops
 * that reference a single time.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Furion.DependencyInjection;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.ViewModels.Base;

/// <summary>
/// ViewModel 基类
/// </summary>
public abstract class ViewModelBase : ObservableObject, ITransient, IPrivateDependency
{
    private bool _isDispose;

    /// <summary>
    /// Null both when no reference was set or it was cleared by Dispose, and when the view has been
    /// garbage-collected, so callers must check.
    /// </summary>
    public ViewBase View {
        get {
            if (WeakReferenceView == null)
                return null;
            if (!WeakReferenceView.TryGetTarget(out ViewBase t))
                return null;
            return t;
        }
    }

    public WeakReference<ViewBase> WeakReferenceView { get; set; }


    /// <summary>
    /// 类型塑型
    /// </summary>
    public T AS<T>() where T : ViewModelBase => this as T;

    public virtual Task Loaded(object sender, RoutedEventArgs e)
    {
        return Task.CompletedTask;
    }

    public virtual Task Closing(object sender, CancelEventArgs cancelEventArgs)
    {
        return Task.CompletedTask;
    }

    public virtual Task Closed(object sender, EventArgs e)
    {
        // Overrides that skip base.Closed keep the view reference set.
        Dispose();
        return Task.CompletedTask;
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public virtual void Dispose()
    {
        // The flag turns repeated Dispose calls into no-ops.
        if (_isDispose) return;
        WeakReferenceView = null;
        _isDispose = true;
    }
}
