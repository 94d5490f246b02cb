/*
 * Backs a customer-type list screen: on load it checks a permission through SysPowerServices and
 * either shows a no-access page or fetches all customer types from the API. Read drops built-in
 * types, sets null Enabled flags to false, refills the bound collection and toggles the empty-data
 * placeholder. Create, Update and Delete re-check the permission before acting. Create and Update
 * reread after their dialog call, while Delete rereads only when the server reports success. Print
 * and Export take their data from the view's grid rather than from the collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.SysManagement.CustomerTypes;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.SysManagement;
using ObdaNo.Shared.Views.SysManagement.CustomerTypes;
using Furion.Localization;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using Application.Contracts.Dtos;
using Furion.UnifyResult;
using Domain.Model.Entities;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class CustomerTypeViewModel : Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;

    [ObservableProperty]
    private ObservableCollection<CustomerType> _customerTypes;

    [ObservableProperty] private Visibility _emptyDataTemplateVisibility;

    [ObservableProperty] private CustomerType _selectedRow;

    public CustomerTypeViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        // Created once here; Read clears and refills this same instance rather than replacing it.
        _customerTypes = [];
        // The placeholder stays hidden until Read has counted the rows.
        _emptyDataTemplateVisibility = Visibility.Collapsed;
    }

    public override async Task Loaded(object? sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        await Read();
    }

    /// <summary>
    /// Every caller here uses the default, so a failed check always shows its errors before
    /// returning false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Only the result's Succeeded flag decides access.
        var result = await _sysPowerServices.GetPower(78);
        if (result.Succeeded) return true;

        if (showError)
            await View.ParentView.ShowError(result.Errors);

        return false;
    }

    /// <summary>
    /// 读取
    /// </summary>
    [RelayCommand]
    public async Task Read()
    {
        // The loading indicator is disposed when the method exits, including the early return on a
        // failed request.
        using var loading = View.ParentView.ShowLoading();

        var result = await _httpClient.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll", null);
        if (!result.Succeeded)
        {
            await View.ParentView.ShowError(result.Errors);
            return;
        }

        var customerTypeList = result.Data;

        //根据内置过滤
        customerTypeList.RemoveWhere(c => c.IsBuildInType());
        //处理某些类型为null的数据
        foreach (var c in customerTypeList)
        {
            c.Enabled ??= false;
        }
        CustomerTypes.ClearAll().AddRange(customerTypeList.ToArray());
        // Example: five types returned, two built-in, leaves three rows and a collapsed
        // placeholder; if none remain it becomes visible.
        EmptyDataTemplateVisibility = CustomerTypes.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// 添加
    /// </summary>
    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower()) return;
        // Read follows the dialog call so the list picks up any record it created.
        Ioc.Default.GetRequiredService<CreateView>().ShowDialog(owner: View.ParentView);
        await Read();
    }

    /// <summary>
    /// 更新
    /// </summary>
    [RelayCommand]
    public async Task Update()
    {
        if (SelectedRow == null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }
        if (!await HasPower()) return;
        var update = Ioc.Default.GetRequiredService<UpdateView>();
        // The Id is set before showing the dialog so the update view knows which record to edit.
        update.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        update.ShowDialog(View.ParentView);
        await Read();
    }

    /// <summary>
    /// 删除
    /// </summary>
    [RelayCommand]
    public async Task Delete()
    {
        #region Validate
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"]);
            return;
        }
        // Confirmation comes before the permission check, so the user may confirm and then see a
        // permission error.
        if (await View.ShowConfirm(L.Text["是否确定要删除所选记录?"]) != DialogResult.Yes) return;

        if (!await HasPower()) return;
        #endregion Validate

        var result = await _httpClient.PostAsync<bool>($"/Api/CustomerType/Delete/{SelectedRow.Id}", null);
        if (!result.Succeeded) await View.ShowError(result.Errors);
        else
        {
            // On success the list is refreshed before the info message is shown.
            await Read();
            await View.ShowInfo(L.Text["删除成功"]);
        }
    }

    /// <summary>
    /// 打印
    /// </summary>
    [RelayCommand]
    public void Print()
    {
        var rpt = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // The report is built from the view's CustomerType grid, so it prints the rows that grid
        // holds.
        rpt.ViewModel.AS<ReportViewer.WpfReportViewerViewModel>().InitReportFromDataGrid(
            "Reports\\CustomerTypes\\CustomerType.rdlc",
            View.AS<CustomerTypeView>().CustomerType);
        rpt.ShowDialog(View.ParentView);
    }

    /// <summary>
    /// 导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        // Export also reads the grid rather than the collection.
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<CustomerTypeView>().CustomerType);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        // Closes the view without checking for pending work.
        View.Close();
    }
}
