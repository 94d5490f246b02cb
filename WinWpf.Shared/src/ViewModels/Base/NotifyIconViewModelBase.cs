/*
 * Keeps a view model for a notify-icon view that reaches its view only through a weak reference,
 * so the view model never keeps the view alive. View yields null when no reference is set or its
 * target is gone, and Dispose drops the reference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Furion.DependencyInjection;
using System;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.ViewModels.Base;

///<inheritdoc/>
public class NotifyIconViewModelBase : ObservableObject, ITransient
{
    #region 视图

    public NotifyIconViewBase View
    {
        get => WeakReferenceView switch
        {
            null => null,
            _ => WeakReferenceView.TryGetTarget(out var x) ? x : null
        };
    }

    public WeakReference<NotifyIconViewBase> WeakReferenceView { get; set; }

    #endregion 视图

    /// <summary>
    /// 转换视图类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T AS<T>() where T : NotifyIconViewModelBase => this as T;

    /// <summary>
    /// 释放资源
    /// </summary>
    public virtual void Dispose()
    {
        WeakReferenceView = null;
    }
}
