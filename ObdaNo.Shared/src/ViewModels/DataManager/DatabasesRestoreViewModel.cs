/*
 * Lists the server's database backup files and restores the database from the chosen one, then
 * polls the server's restore log to report progress. Loaded checks permission for function 6 and
 * fills DatabaseBackupFiles. RestoreDatabase checks the selection, asks for confirmation, checks
 * permission again and disables the parent window's close button. It then posts the selected file
 * and awaits GetRestoreLogTask, and only after that is the close button enabled again. The polling
 * loop writes RestoreInfo as status text and RestoreForeground as a color name string.
 */
using System.Text.Json;

using Application.Contracts.Dtos;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Application.Contracts.Dtos.DataManagers;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;

using Furion.Localization;

using MahApps.Metro.Controls;

using WinWpf.Shared.Extensions;
using System.Windows;
using static WinWpf.Shared.ViewModels.Base.UserControlViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.DataManager;

public partial class DatabasesRestoreViewModel(HttpClient httpClient, SysPowerServices sysPowerServices) : UserControlViewModelBase
{
    private readonly HttpClient _httpClient = httpClient;


    /// <summary>
    /// Holds a color name; DarkGray is the idle color and is set again when the log reports no
    /// status.
    /// </summary>
    [ObservableProperty]
    private string restoreForeground = "DarkGray";

    /// <summary>
    /// Stays "Loading" if the permission check or the file list request fails, because only a
    /// successful Loaded replaces it.
    /// </summary>
    [ObservableProperty]
    private string? restoreInfo = "Loading";

    /// <summary>
    /// 数据库已备份文件列表
    /// </summary>
    [ObservableProperty]
    System.Collections.ObjectModel.ObservableCollection<DatabaseBackupFileDto> databaseBackupFiles = [];

    /// <summary>
    /// Null until the user picks a file; RestoreDatabase refuses to run while it is null.
    /// </summary>
    [ObservableProperty]
    DatabaseBackupFileDto? selectedDatabaseBackupFile;

    async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        var result = await sysPowerServices.GetPower(funcID ?? 6);
        if (result.Succeeded)
            return true;
        else
        {
            if (showError)
                await View.ShowError(result.Errors, "Error");
            return false;
        }
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }
        // 获取数据库已备份文件列表
        var result = await _httpClient.PostAsync<List<DatabaseBackupFileDto>>("/Api/DatabaseBackupLog/GetBackupFiles");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        // Empties the collection before adding, so loading again does not duplicate entries; Data
        // is assumed non-null once the request succeeds.
        DatabaseBackupFiles.ClearAll().AddRangeX(result.Data!);
        RestoreInfo = L.Text["等待还原"];
    }

    /// <summary>
    /// 页面关闭
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override Task Closed(object sender, EventArgs e)
    {
        return base.Closed(sender, e);
    }

    /// <summary>
    /// 还原数据库
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task RestoreDatabase()
    {
        if (SelectedDatabaseBackupFile == null)
        {
            await View.ShowError(L.Text["请选择备份文件"], "Error");
            return;
        }
        // The confirmation comes before the permission check, so the user answers first and the
        // permission errors show afterwards.
        if (await View.ShowConfirm(L.Text["是否确定要使用备份文件[{0}]来还原数据库？", SelectedDatabaseBackupFile.BackupFileName]) != System.Windows.Forms.DialogResult.Yes)
            return;
        if (!await HasPower())
            return;
        // The finally block turns the close button back on after every exit: success, a server
        // error's early return, or an exception, whose message the catch shows.
        try
        {
            ((MetroWindow)View.ParentView).IsCloseButtonEnabled = false;
            // Declared inside the try, so the indicator stays up through the polling as well and
            // closes before finally runs.
            using var loading = View.ShowLoading(L.Text["正在还原数据库..."]);

            // 默认使用已备份的文件
            var result = await _httpClient.PostJsonAsync<DatabaseBackupFileDto, bool>("/Api/DatabaseBackupLog/RestoreDatabase", SelectedDatabaseBackupFile);
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            // Awaiting the poll keeps the window's close button disabled until the log reports a
            // final status or polling gives up.
            await GetRestoreLogTask();

        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
            return;
        }
        finally
        {
            ((MetroWindow)View.ParentView).IsCloseButtonEnabled = true;
        }

    }

    /// <summary>
    /// 获取还原数据库日志
    /// </summary>
    /// <returns></returns>
    public async Task GetRestoreLogTask()
    {
        // Counts consecutive failed requests only; a successful response sets it back to zero.
        var failures = 0;
        while (true)
        {
            // Each pass asks the server for the restore log; a failed request shows its errors in
            // red and retries after three seconds, and five failures in a row end the loop, which
            // otherwise only ends on status 1, 2 or null.
            var result = await _httpClient.PostAsync<DatabaseRestoreLogDto>("/Api/DatabaseBackupLog/GetRestoreLogs");
            if (!result.Succeeded)
            {
                RestoreInfo = result.Errors;
                RestoreForeground = "Red";
                if (++failures >= 5)
                    return;
                await Task.Delay(3000);
                continue;
            }
            failures = 0;
            // Status 0 means still restoring, so it waits 3000 ms and polls again. Status 1
            // reports success, 2 reports failure with the server's Remark, and null resets to the
            // idle state.
            switch (result.Data!.RestoreStatus)
            {
                case 0:
                    RestoreInfo = L.Text["正在还原数据库..."];
                    RestoreForeground = "Blue";
                    await Task.Delay(3000);
                    continue;
                case 1:
                    // The restore time reported by the server is placed before the localized
                    // outcome text.
                    RestoreInfo = $"{result.Data.RestoreTime}" + L.Text["还原数据库成功"];
                    RestoreForeground = "Green";
                    return;
                case 2:
                    RestoreInfo = $"{result.Data.RestoreTime}" + L.Text["还原数据库失败"] + " : " + result.Data.Remark;
                    RestoreForeground = "Red";
                    return;
                case null:
                    RestoreInfo = L.Text["等待还原"];
                    RestoreForeground = "DarkGray";
                    return;
            }
        }
    }
}
