/*
 * View model for an employee list screen. It loads all employees from the server into a bound
 * collection and runs the commands for add, edit, delete, access management, print, export and
 * close. Loaded checks permission before the first Read. Add, edit, delete and access management
 * each repeat that check before acting. The dialog-based commands call Read again after their
 * dialog closes, so the list reflects any changes.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Threading.Tasks;
using WinWpf.Shared.Controls;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Services;
using WinWpf.Shared.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Shared.Extensions;
using Microsoft.Win32;
using Microsoft.Extensions.DependencyInjection;
using ObdaNo.Shared.Views.SysManagement;
using ObdaNo.Shared.Views.SysManagement.Employees;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.ViewModels.SysManagement.Employeess;
using System.Windows;
using System.Net.Http;
using ObdaNo.Shared.ViewModels.ReportViewer;
using Furion.Localization;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.SysManagement;

/// <summary>
/// 员工视图模型
/// </summary>
public partial class EmployeesViewModel : Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    /// <summary>
    /// Holds the logged-in user's id, which AccessManage compares against the selected row.
    /// </summary>
    private readonly ClientVar _clientVar;

    public EmployeesViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, ClientVar clientVar)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _clientVar = clientVar;

        // The collection instance is created once here; Read clears and refills it rather than
        // replacing it.
        _employees = [];
        // The empty-data placeholder stays hidden until a Read returns zero rows.
        _emptyDataTemplateVisibility = Visibility.Collapsed;
    }

    #region 页面绑定属性
    /// <summary>
    /// 员工集合
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Employees> _employees;

    /// <summary>
    /// 空数据控件显示状态
    /// </summary>
    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility;

    /// <summary>
    /// 当前选中行
    /// </summary>
    [ObservableProperty]
    private Employees? _selectedRow;
    #endregion

    #region 加载事件
    /// <summary>
    /// 加载事件 执行逻辑
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // When the check fails, the error is shown first because showError is true, then the
        // no-access page replaces the content and Read is skipped.
        if (!await HasPower(true))
        {
            View.ShowNoAccessPage();
            return;
        }

        await Read();
    }

    /// <summary>
    /// 检查权限
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        // The argument 3 and an empty string are passed as they are; only the result's Succeeded
        // flag decides the outcome.
        var result = await _sysPowerServices.GetPower(3, "");
        if (result.Succeeded)
            return true;

        // With showError false the method returns false silently; every caller in this class
        // passes true.
        if (showError)
            await View.ShowError(result.Errors);
        return false;
    }
    #endregion

    #region 查询
    /// <summary>
    /// 查询
    /// </summary>
    [RelayCommand]
    public async Task Read()
    {
        // The finally block disposes the loading indicator, including on the early return after a
        // failed request.
        var loading = View.ShowLoading("Loading");

        try
        {
            //发送请求
            var result = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll", (HttpContent?)null);
            // On failure the old rows stay in Employees, because the clear happens only after
            // success.
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors);
                return;
            }

            var list = result.Data;
            foreach (var item in list)
            {
                // Null flags are set to false so the grid always receives a definite true or false
                // value.
                item.IsOnline ??= false;
                item.IsLeave ??= false;
            }

            Employees.Clear();
            Employees.AddRange([.. result.Data]);

            // For example, zero returned rows give Count 0, so the placeholder becomes Visible.
            EmptyDataTemplateVisibility = Employees.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        finally
        {
            loading?.Dispose();
        }
    }
    #endregion

    #region 添加
    /// <summary>
    /// 新增
    /// </summary>
    [RelayCommand]
    public async Task Create()
    {
        // No selection is needed to add, so only permission is checked.
        if (!await HasPower(true))
            return;

        Ioc.Default.GetRequiredService<CreateView>().ShowDialog((Window)View.ParentView);
        // The list is reloaded once the modal dialog returns, whether or not a record was saved.
        await Read();
    }
    #endregion

    #region 修改
    /// <summary>
    /// 修改
    /// </summary>
    [RelayCommand]
    public async Task Update()
    {
        // The selection is checked before permission, so no permission request is sent when
        // nothing is selected.
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }

        if (!await HasPower(true))
            return;

        var updateView = Ioc.Default.GetRequiredService<UpdateView>();
        // The Id is assigned before ShowDialog so the edit view model knows which record to work
        // on.
        updateView.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        updateView.ShowDialog((Window)View.ParentView);

        await Read();
    }
    #endregion

    #region 删除
    /// <summary>
    /// 删除
    /// </summary>
    [RelayCommand]
    public async Task Delete()
    {
        //如果选择行为空
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的用户"]);
            return;
        }

        //确认对话框
        if (await View.ShowConfirm(L.Text["真的要删除所选的用户吗？\r\n将会删除该用户所有的权限"]) != System.Windows.Forms.DialogResult.Yes)
            return;

        // Permission is checked only after the user confirms the deletion.
        if (!await HasPower(true))
            return;

        // The record id goes in the route, and the POST carries no body.
        var url = $"/Api/Employees/Delete/{SelectedRow.Id}";

        //发送请求
        var result = await _httpClient.PostAsync<bool>(url, (HttpContent?)null);
        //如果返回不成功
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        // The list is reloaded before the success message, so the deleted row is already gone when
        // the message appears.
        await Read();
        await View.ShowInfo(L.Text["删除成功"]);
    }
    #endregion

    #region 授权管理
    /// <summary>
    /// 授权管理
    /// </summary>
    [RelayCommand]
    public async Task AccessManage()
    {
        //如果选择行为空
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要授权的用户"]);
            return;
        }

        //如果选择的记录是当前登陆的用户,自己不能给自己授权
        if (SelectedRow.EmpID.Equals(_clientVar.UserId, StringComparison.OrdinalIgnoreCase))
        {
            await View.ShowInfo(L.Text["不能给自己授权"]);
            return;
        }

        if (!await HasPower(true))
            return;

        var accessManageView = Ioc.Default.GetRequiredService<AccessManageView>();
        // The whole selected row object is passed to the access management view model, not just
        // its id.
        accessManageView.ViewModel.AS<AccessManageViewModel>().SelectedEmployees = SelectedRow;
        accessManageView.ShowDialog((Window)View.ParentView);

        await Read();
    }
    #endregion

    #region 打印
    /// <summary>
    /// 打印
    /// </summary>
    [RelayCommand]
    public void Print()
    {
        var wpfReportViewerView = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // Rows are taken from the view's Employees grid control rather than from the Employees
        // collection.
        wpfReportViewerView.ViewModel.AS<WpfReportViewerViewModel>().InitReportFromDataGrid(@"Reports\Employeess\Employees.rdlc", View.AS<EmployeesView>().Employees);
        wpfReportViewerView.ShowDialog(View.ParentView);
    }
    #endregion

    #region 导出
    /// <summary>
    /// 导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        // This view model and the view's Employees grid are passed to the helper, which does the
        // export.
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<EmployeesView>().Employees);
    }
    #endregion

    #region 关闭
    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        // Closes the hosting view with no confirmation and no reload.
        View.Close();
    }
    #endregion
}
