/*
 * View model for a database backup screen. On load it checks the caller's permission, copies the
 * backup settings from the system configuration into bound properties, fills the status and type
 * lists, and builds a first log query. QueryData only rebuilds QueryModel from the date range.
 * QueryDataCallBack takes a page of logs and fills the bound list. Export fetches every log in the
 * range without paging and writes them out with the view's query grid. SaveBackupParams saves
 * three settings one request at a time and then asks the server to update the backup job.
 * ManuBackup starts an immediate backup and then rebuilds the query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.DataManagers;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.DataManager;
using Furion.Localization;
using Furion.UnifyResult;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Serilog;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.DataManager;

public partial class DatabasesBackupViewModel(
    HttpClient httpClient,
    SystemConfigService systemConfigService,
    SysPowerServices sysPowerServices,
    DatabaseBackupStatus databaseBackupStatus,
    DatabaseBackupType databaseBackupType) : UserControlViewModelBase
{
    /// <summary>
    /// Asks sysPowerServices for permission on funcID, using 5 when no id is given. On failure it
    /// shows the returned errors only when showError is true, and then returns false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        var resultDto = await sysPowerServices.GetPower(funcID ?? 5, "");
        if (resultDto.Succeeded)
            return true;
        else
        {
            if (showError)
                await View.ShowError(resultDto.Errors, "Error");
            return false;
        }
    }
    public override async Task Loaded(object sender, EventArgs e)
    {
        // When access is denied the method stops here, before any configuration is read, and the
        // no-access page is shown instead.
        if (!await HasPower()) { View.ShowNoAccessPage(); return; }
        // The loaded config is kept in _systemConfig, but edits to the bound properties below are
        // not written back into it.
        _systemConfig = await systemConfigService.GetConfigAsync();
        BackupFileCount = _systemConfig.DB_BackupFileCount;
        AutoBackupDB = _systemConfig.DB_AutoBackupDB;
        AutoBackupTime = _systemConfig.DB_AutoBackupTime;
        // Each bound collection is cleared before its items are added, so a repeated Loaded does
        // not duplicate entries.
        DatabaseBackupStatus.ClearAll().AddRange(databaseBackupStatus.Items.ToArray());
        DatabaseBackupTypes.ClearAll().AddRange(databaseBackupType.Items.ToArray());
        // Runs after the settings are loaded, so the first query uses the default range of the
        // last month.
        QueryData();
    }
    [ObservableProperty]
    private int? backupFileCount = 10;
    [ObservableProperty]
    private bool? autoBackupDB = true;
    [ObservableProperty]
    DateTime startDate = DateTime.Now.Date.AddMonths(-1);
    [ObservableProperty]
    DateTime endDate = DateTime.Now.Date;
    [ObservableProperty]
    private ObservableCollection<DatabaseBackupLog> databaseBackupLogs = [];
    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility = Visibility.Collapsed;
    [ObservableProperty]
    ObservableCollection<SysType> _databaseBackupStatus = [];
    [ObservableProperty]
    ObservableCollection<SysType> databaseBackupTypes = [];
    SystemConfig? _systemConfig;

    [ObservableProperty]
    TimeOnly? autoBackupTime;

    /// <summary>
    /// 查询
    /// </summary>
    [RelayCommand]
    public void QueryData()
    {
        // Only the query model is replaced here. No request is sent from this method.
        QueryModel = new DatabaseBackupLogQueryModel()
        {
            StartDate = StartDate,
            EndDate = EndDate
        };
    }
    [ObservableProperty]
    DatabaseBackupLogQueryModel? queryModel;
    /// <summary>
    /// 查询回调
    /// </summary>
    /// <param name="pagerDto"></param>
    [RelayCommand]
    public void QueryDataCallBack(PagerDto<DatabaseBackupLog> pagerDto)
    {
        // An empty page shows the empty-data template, and any rows hide it.
        EmptyDataTemplateVisibility = (pagerDto.Datas.Count == 0) ? Visibility.Visible : Visibility.Collapsed;
        DatabaseBackupLogs.ClearAll().AddRange(pagerDto.Datas.ToArray());
    }

    /// <summary>
    /// 导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        using var loading = View.ShowLoading("Loading");
        var queryModel = new DatabaseBackupLogQueryModel()
        {
            StartDate = StartDate,
            EndDate = EndDate,
        };
        // DisablePager asks for every log in the range, so the export is not limited to one page.
        var queryDto = new QueryDto<DatabaseBackupLogQueryModel>(queryModel, new PaginationModel() { DisablePager = true });
        var pagerDtoResult = await httpClient.PostJsonAsync<QueryDto<DatabaseBackupLogQueryModel>, PagerDto<DatabaseBackupLog>>("/Api/DatabaseBackupLog/GetBackupLogs", queryDto);
        // On failure the errors are shown and nothing is exported.
        if (!pagerDtoResult.Succeeded)
        {
            await View.ShowError(pagerDtoResult.Errors, "Error");
            return;
        }
        var pagerDto = pagerDtoResult.Data;
        // Passes the view's QueryDataGrid together with the fetched rows.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<DatabasesBackupView>()
            .QueryDataGrid, pagerDto.Datas);
    }

    /// <summary>
    /// 保存备份参数
    /// </summary>
    [RelayCommand]
    public async Task SaveBackupParams()
    {
        // The user must confirm before any permission check or request is made. Any answer other
        // than Yes cancels.
        if (await View.ShowConfirm(L.Text["是否确定更改数据库备份参数?"], "Question") != System.Windows.Forms.DialogResult.Yes)
            return;
        // Permission is checked against the auto-backup settings function instead of the default
        // id.
        if (!await HasPower(true, SysFunctionsConsts.自动备份设置)) return;
        {
            // Each setting is saved in its own request, and a failure stops the rest, so settings
            // saved earlier stay saved. A null BackupFileCount is sent as an empty string.
            var sysVarDefine = new SysVarDefine() { GroupID = "DB", VarName = "BackupFileCount", VarValue = BackupFileCount.ToString() };
            var resultDto = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate", sysVarDefine);
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }
        }
        {
            // The nullable bool becomes "True", "False" or an empty string.
            var sysVarDefine = new SysVarDefine() { GroupID = "DB", VarName = "AutoBackupDB", VarValue = AutoBackupDB.ToString() };
            var resultDto = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate", sysVarDefine);
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }
        }
        {
            // An unset AutoBackupTime is stored as no value. Otherwise the value is
            // stored as 24-hour text, for example 02:30:00.
            var sysVarDefine = new SysVarDefine() { GroupID = "DB", VarName = "AutoBackupTime", VarValue = AutoBackupTime?.ToString("HH:mm:ss") };
            var resultDto = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate", sysVarDefine);
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }
        }
        {
            // Unlike the steps above, a failure here shows the errors but does not return, so the
            // success message below still follows.
            var resultDto = await httpClient.PostAsync<bool>("/Api/DatabaseBackupLog/UpdateBackupDatabaseJob");
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors, "Error");
            }
        }
        await View.ShowInfo(L.Text["保存备份参数成功"], "Information");
    }

    /// <summary>
    /// 手动备份
    /// </summary>
    [RelayCommand]
    public async Task ManuBackup()
    {
        if (await View.ShowConfirm(L.Text["是否确定要备份数据库?"], "Question") != System.Windows.Forms.DialogResult.Yes)
            return;
        if (!await HasPower()) return;
        // The loading indicator is disposed when the method exits, on either branch.
        using var loading = View.ShowLoading(L.Text["正在备份数据库..."]);
        var resultDto = await httpClient.PostAsync<bool>("/Api/DatabaseBackupLog/ManuBackup");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors, "Error");
        }
        else
        {
            // On success the server's own message is shown.
            await View.ShowInfo(resultDto.Message, "Information");
        }
        // The query is rebuilt whether or not the backup succeeded, so any new log entry can
        // appear.
        QueryData();
    }
}
