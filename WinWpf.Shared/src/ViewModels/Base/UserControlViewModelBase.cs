/*
 * Serves as the base for user-control view models, which reach their view through a weak reference
 * and get Loaded and Closed calls from UserControlViewBase. The query methods post a QueryDto to
 * the server through the HttpClient in the Ioc container. PaginationQuery keeps one pagination
 * state per instance: a fresh query resets it and a Scroll query advances it.
 * DataGridScrollChangedHandle hooks a DataGrid so that wheeling down at the bottom calls
 * LoadNextPage, which derived classes may override; the base version does nothing. Both query
 * methods need View and its ParentView to be set, because they show loading and error dialogs
 * there.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Domain.Model;
using Furion.UnifyResult;
using Furion.DependencyInjection;
using Application.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using System.Windows.Controls;
using WinWpf.Shared.Views.Base;
using Z.ExtensionMethods.VB;

namespace WinWpf.Shared.ViewModels.Base;

/// <summary>
/// 用户控件视图模型基类
/// </summary>
public abstract class UserControlViewModelBase : ObservableObject, ITransient
{
    #region 视图

    /// <summary>
    /// 视图
    /// </summary>
    public UserControlViewBase View
    {
        get => WeakReferenceView switch
        {
            null => null,
            _ => WeakReferenceView.TryGetTarget(out var x) ? x : null
        };
    }

    /// <summary>
    /// 弱引用视图
    /// </summary>
    public WeakReference<UserControlViewBase> WeakReferenceView { get; set; }

    #endregion 视图

    /// <summary>
    /// 转换视图模型类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T AS<T>() where T : UserControlViewModelBase => this as T;

    /// <summary>
    /// 绑定视图事件(视图显示时)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual Task Loaded(object sender, EventArgs e)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// 绑定视图事件(视图关闭时)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual Task Closed(object sender, EventArgs e)
    {
        // The view model is disposed as soon as the view reports its window closed, which drops
        // the view reference.
        Dispose();
        return Task.CompletedTask;
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public virtual void Dispose()
    {
        // The guard makes Dispose idempotent, so a later call from Closed or from outside does
        // nothing.
        if (_isDispose)
        {
            return;
        }
        WeakReferenceView = null;
        _isDispose = true;
    }

    /// <summary>
    /// Set once by Dispose and never reset.
    /// </summary>
    private bool _isDispose;

    /// <summary>
    /// 查询
    /// </summary>
    /// <typeparam name="TQueryModel"></typeparam>
    /// <typeparam name="TData"></typeparam>
    /// <param name="requestUri"></param>
    /// <param name="queryModel"></param>
    /// <param name="datas"></param>
    /// <param name="pageSize"></param>
    /// <param name="showLoading"></param>
    /// <returns></returns>
    public async Task PaginationQuery<TQueryModel, TData>(string requestUri, TQueryModel queryModel, ObservableCollection<TData> datas, int pageSize = 15, bool showLoading=false) where TQueryModel : QueryModel
    {
        // The state is created on the first query and kept for the instance's lifetime, so the
        // page number and CanLoadNextPage carry over from one call to the next.
        _paginationModel ??= new ();
        // A Scroll query moves to the next page only while the last page came back full; otherwise
        // it returns without a request. Any other query type clears the collection and restarts at
        // page 1.
        switch (queryModel.QueryType)
        {
            case QueryType.Scroll when _paginationModel.CanLoadNextPage:
                _paginationModel.PageNumber++;
                break;

            case QueryType.Scroll:
                return;

            default:
                datas.Clear();
                _paginationModel.PageNumber = 1;
                break;
        }
        // The loading indicator is shown on request or on page 1; otherwise the variable is null,
        // which using accepts. It is disposed when the method ends, after the request and any
        // error dialog.
        using var loading = showLoading || _paginationModel.PageNumber == 1 ? View.ParentView.ShowLoading("Loading") : null;
        // The page size is written on every call, and the full-page check below compares against
        // it.
        _paginationModel.PageSize = pageSize;
        QueryDto<TQueryModel> queryDto = new(queryModel, _paginationModel);
        var result = await Ioc.Default.GetRequiredService<HttpClient>().PostJsonAsync<QueryDto<TQueryModel>, List<TData>>(requestUri, queryDto);
        if (!result.Succeeded)
        {
            // A failed Scroll query undoes its page increment, so the next scroll asks for the
            // same page again; CanLoadNextPage keeps its old value.
            if (queryModel.QueryType == QueryType.Scroll)
            {
                _paginationModel.PageNumber--;
            }
            await View.ParentView.ShowError(result.Errors, "Error");
            return;
        }
        // Rows are appended, and a full page means more may follow. Example with page size 15 and
        // 30 rows on the server: page 2 returns 15, so the flag stays true; page 3 returns 0, so
        // further scrolls stop.
        var array = result.Data.ToArray();
        datas.AddRange(array);
        _paginationModel.CanLoadNextPage = array.Length >= _paginationModel.PageSize;
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <typeparam name="TQueryModel"></typeparam>
    /// <typeparam name="TData"></typeparam>
    /// <param name="requestUri"></param>
    /// <param name="queryModel"></param>
    /// <returns></returns>
    public async Task<ResultDto<TData>> NoPaginationQuery<TQueryModel, TData>(string requestUri, TQueryModel queryModel) where TQueryModel : QueryModel
    {
        // Always shows loading and asks for page 1 with int.MaxValue rows, so everything comes in
        // one page. The result is returned without checking Succeeded, and TData here is the whole
        // payload type rather than a row type.
        using var loading = View.ParentView.ShowLoading("Loading");
        PaginationModel paginationModel = new()
        {
            PageNumber = 1,
            PageSize = int.MaxValue
        };
        QueryDto<TQueryModel> queryDto = new(queryModel, paginationModel);
        return await Ioc.Default.GetRequiredService<HttpClient>().PostJsonAsync<QueryDto<TQueryModel>, TData>(requestUri, queryDto);
    }

    /// <summary>
    /// Meant for a DataGrid's ScrollChanged event. The wheel handler is attached once per grid, and
    /// a Tag of "1" marks a grid as already hooked. A grid whose Tag is "1" before this runs is
    /// never hooked, and any other Tag is overwritten.
    /// </summary>
    public void DataGridScrollChangedHandle(object sender, ScrollChangedEventArgs args)
    {
        // The closure below keeps using the ScrollViewer captured from this first event.
        ScrollViewer scrollViewer = args.OriginalSource as ScrollViewer;
        if(sender is not DataGrid dataGrid)
        {
            return;
        }
        if (dataGrid.Tag?.ToString() != "1")
        {
            dataGrid.PreviewMouseWheel += async (_, e) =>
            {
                // Fires only when the grid has scrolled away from the top, has reached the bottom,
                // and the wheel turns downward (negative Delta).
                if (scrollViewer.VerticalOffset > 0 && scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight && e.Delta < 0)
                {
                    // No pagination state yet, meaning no query has run, does not block the
                    // handler; the page passed on is then 0 + 1 = 1.
                    if (_paginationModel?.CanLoadNextPage == false)
                    {
                        return;
                    }
                    await LoadNextPage((_paginationModel?.PageNumber ?? 0) + 1);
                    // Scrolls to the viewer's current vertical offset once the next page has
                    // loaded.
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
                }
            };
            dataGrid.Tag = "1";
        }
    }
    
    private PaginationModel _paginationModel;

    /// <summary>
    /// Receives the page number computed by the wheel handler; PaginationQuery works out its own
    /// page number from the shared state.
    /// </summary>
    public virtual Task LoadNextPage(int pageNumber)
    {
        return Task.CompletedTask;
    }
}
