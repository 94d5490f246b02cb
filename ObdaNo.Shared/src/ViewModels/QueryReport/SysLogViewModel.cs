/*
 * Backs a system-log query screen. Loaded checks permission, fills the employee filter and starts
 * a query. QueryData only rebuilds QueryModel, and page results come back through
 * QueryDataCallBack, which refills SysLogs. A tri-state select-all flag is kept in step with the
 * per-row IsChecked flags. Export fetches every matching row unpaged, and Delete sends the checked
 * row ids after a confirmation and a second permission check.
 */
using Furion.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.SysLogs;
using ObdaNo.Domain.Model.Models.SysLogs;
using ObdaNo.Shared.Views.QueryReport.SysLogs;
using ObdaNo.Shared.ViewModels.QueryReport.SysLogs;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Application.Contracts.Dtos;
using Z.ExtensionMethods.VB;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Views.QueryReport;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class SysLogViewModel : UserControlViewModelBase
{
    #region ctor

    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;

    public SysLogViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
    }

    #endregion

    #region Property

    /// <summary>
    /// The first item is always the placeholder with EmpID "-1" that Loaded inserts ahead of the
    /// fetched employees.
    /// </summary>
    [ObservableProperty] private ObservableCollection<Employees> _employees = [];
    [ObservableProperty] private Employees? _selectedEmployees;
    [ObservableProperty] private string? _iPAddress;
    [ObservableProperty] private DateTime _startDate = DateTime.Now.AddMonths(-1);
    [ObservableProperty] private DateTime _endDate = DateTime.Now;
    [ObservableProperty] private ObservableCollection<SysLogDto> _sysLogs = [];
    /// <summary>
    /// True means every row is checked, false means none, and null means some.
    /// </summary>
    [ObservableProperty] private bool? _isCheckedAll = false;
    [ObservableProperty] private Visibility _emptyDataTemplateVisibility = Visibility.Hidden;

    /// <summary>
    /// Only a definite true or false cascades to the rows, so the null that RowClickHandle sets for
    /// a partial selection leaves each row as it is.
    /// </summary>
    partial void OnIsCheckedAllChanged(bool? oldValue, bool? newValue)
    {
        if (!newValue.HasValue) return;
        foreach (var sysLog in SysLogs)
            sysLog.IsChecked = newValue.Value;
    }

    /// <summary>
    /// Writes the backing field directly so the generated setter's OnIsCheckedAllChanged does not
    /// run and overwrite the rows' own checks. It still raises PropertyChanged so the header
    /// checkbox refreshes.
    /// </summary>
    private void SetIsCheckedAll(bool? val)
    {
        if (_isCheckedAll == val) return;
        _isCheckedAll = val;
        OnPropertyChanged(nameof(IsCheckedAll));
    }
    #endregion

    #region Command

    [RelayCommand]
    public void RowClickHandle()
    {
        // With 5 rows, 0 checked gives false, 5 gives true, and 3 gives null. An empty list also
        // gives false, because the zero test comes first.
        var checkedCount = SysLogs.Count(r => r.IsChecked);
        if (checkedCount == 0)
            SetIsCheckedAll(false);
        else if (checkedCount == SysLogs.Count) 
            SetIsCheckedAll(true);
        else
            SetIsCheckedAll(null);
    }

    /// <summary>
    /// Asks for permission code 72 with an empty second argument. Pass showError false to fail
    /// silently.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var resultDto = await _sysPowerServices.GetPower(72, "");
        if (resultDto.Succeeded) return true;
        if (showError) await View.ShowError(resultDto.Errors);
        return false;
    }

    public override async Task Loaded(object? sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }
        // Requests all employees. On failure the errors are shown and no query is started.
        var employeesResultDto = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!employeesResultDto.Succeeded)
        {
            await View.ShowError(employeesResultDto.Errors);
            return;
        }

        Employees.ClearAll().AddItem(new Employees()
        {
            EmpID = "-1",
            EmpName = L.Text["全部"]
        }).AddRange(employeesResultDto.Data.ToArray());

        QueryData();
    }

    [ObservableProperty] private SysLogQueryModel _queryModel;
    [RelayCommand]
    public void QueryData()
    {
        // Builds a new model from the current filter fields. No request is made here.
        QueryModel = new SysLogQueryModel()
        {
            IPAddress = IPAddress,
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<SysLogDto> syslogs)
    {
        // An empty page shows the empty-data template.
        EmptyDataTemplateVisibility = syslogs.Datas.Count == 0 ? Visibility.Visible : Visibility.Hidden;
        SysLogs.ClearAll().AddRange(syslogs.Datas.ToArray());
        // Resets the header to unchecked without cascading to the newly loaded rows.
        SetIsCheckedAll(false);
    }

    [RelayCommand]
    public async Task Export()
    {
        // The loading indicator is disposed when the method exits, including the early return on
        // error.
        using var loading = View.ShowLoading();

        // Uses the same filters as QueryData, but DisablePager asks for every matching row rather
        // than the current page.
        var queryDto = new QueryDto<SysLogQueryModel>(new SysLogQueryModel
        {
            IPAddress = IPAddress,
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate
        }, new PaginationModel { DisablePager = true });

        var channelResultDto = await _httpClient.PostJsonAsync<QueryDto<SysLogQueryModel>, PagerDto<SysLogDto>>(
            "/Api/SysLog/GetByPager", queryDto);
        if (!channelResultDto.Succeeded)
        {
            await View.ShowError(channelResultDto.Errors);
            return;
        }

        // Columns come from the view's QueryDataGrid and rows from the unpaged result, not from
        // SysLogs.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<SysLogView>().QueryDataGrid,
            channelResultDto.Data.Datas);
    }
    [RelayCommand]
    public async Task Delete()
    {
        // Only checked rows on the current page are considered.
        var delList = SysLogs.Where(r => r.IsChecked).ToList();
        if (delList.Count == 0)
        {
            await View.ShowInfo(L.Text["请勾选要删除的日志"]);
            return;
        }

        if (await View.ShowConfirm(L.Text["真的要删除所选的日志吗？"]) != System.Windows.Forms.DialogResult.Yes) return;
        // Permission is checked again after confirmation, just before the ids are sent.
        if (!await HasPower()) return;
        var resultDto =
            await _httpClient.PostJsonAsync<List<int>, string>("/Api/SysLog/DeleteSelect", [..delList.Select(s => s.Id)]);
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors);
            return;
        }
        // Shows the server's message, then re-queries so deleted rows disappear.
        await View.ShowInfo(resultDto.Message);
        QueryData();
    }
    [ObservableProperty] private SysLogDto? _selectedRow;
    [RelayCommand]
    public void QueryDataGrid_OnMouseDoubleClick()
    {
        if (SelectedRow is null)
        {
            return;
        }
        // Resolves a detail view from the container, hands it the selected row and shows it
        // modally over the parent window.
        var domainDetailView = Ioc.Default.GetRequiredService<DetailView>();
        domainDetailView.ViewModel.AS<DetailViewModel>().SysLog = SelectedRow;
        domainDetailView.ShowDialog((Window)View.ParentView, false);
    }
    #endregion
}
