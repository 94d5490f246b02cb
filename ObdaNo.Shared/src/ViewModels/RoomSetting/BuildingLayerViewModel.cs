/*
 * Backs a screen that lists building floors, gated by a permission check for code 54 through the
 * injected permission service. Loaded runs that check and then Read, which fetches every floor
 * from the server and replaces the contents of BuildingLayers. Create, Update and Delete change
 * data through modal dialogs or a delete call, then call Read again so the grid matches the
 * server. Update and Delete act on SelectedRow. Print and Export both work from the view's data
 * grid rather than from the collection.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.RoomSetting.BuildingLayers;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.RoomSetting.BuildingLayers;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Forms;
using Window = System.Windows.Window;
using Loading = WinWpf.Shared.Controls.Loading;
using static System.Windows.Forms.MessageBoxIcon;

namespace ObdaNo.Shared.ViewModels.RoomSetting;

public partial class BuildingLayerViewModel(HttpClient httpClient, SysPowerServices sysPowerServices) : UserControlViewModelBase
{
    /// <summary>
    /// All server calls in this class go through bclient, and all permission checks go through
    /// psServices.
    /// </summary>
    readonly HttpClient bclient = httpClient;
    readonly SysPowerServices psServices = sysPowerServices;

    /// <summary>
    /// 建筑楼层数据源
    /// </summary>
    [ObservableProperty]
    ObservableCollection<BuildingLayer> buildingLayers = [];

    /// <summary>
    /// 默认没有数据是显示的列表/表格
    /// </summary>
    [ObservableProperty]
    Visibility emptyDataTemplateVisibility = Visibility.Hidden;

    /// <summary>
    /// Update and Delete read this row's Id; when it is null they show a prompt and stop.
    /// </summary>
    [ObservableProperty]
    BuildingLayer selectedRow;

    /// <summary>
    /// 加载建筑楼层
    /// </summary> 
    public override async Task Loaded(object sender, EventArgs e)
    {
        // When the check fails, the no-access page is shown and Read is skipped, so the list stays
        // empty.
        var power = await HasPower(true);
        if (!power)
        {
          View.ShowNoAccessPage();
            return;
        }
        await Read();
    }

    /// <summary>
    /// Returns the Succeeded flag of the permission lookup; with showError set, the lookup's errors
    /// are shown on the parent view before false is returned.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var result = await psServices.GetPower(54);
        if (result.Succeeded)
        {
            return true;
        }
        else
        {
            if (showError)
            {
                await View.ParentView.ShowError(result.Errors, "Error");
            }
            return false;
        }
    }

    /// <summary>
    /// 读取建筑楼层数据
    /// </summary>
    [RelayCommand]
    public async Task Read()
    {
        // The using declaration disposes the loading indicator when Read returns, including on the
        // early error return.
        using var loading = View.ParentView.ShowLoading(nameof(Loading));
        var result = await bclient.PostAsync<List<BuildingLayer>>("/Api/BuildingLayer/ReadAll");
        // On failure, the list shown before is left as it was, because the clear comes only after
        // success.
        if (!result.Succeeded)
        {
            await View.ParentView.ShowError(result.Errors, nameof(Error));
            return;
        }
        //清空当前的数据
        BuildingLayers.Clear();
        // The contents are replaced inside the same collection instance instead of assigning a new
        // one.
        BuildingLayers.AddRange([.. result.Data]);
        // For example, 0 rows makes the empty-data template Visible, and 3 rows hide it.
        EmptyDataTemplateVisibility = BuildingLayers.Count > 0 ? Visibility.Hidden : Visibility.Visible;
    }

    /// <summary>
    /// 创建建筑楼层
    /// </summary>
    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower(true))
        {
            return;
        }
        // ShowDialog blocks until the dialog closes, so the Read that follows picks up any record
        // it saved; Read runs even if the dialog was cancelled.
        Ioc.Default.GetRequiredService<CreateView>().ShowDialog(View.ParentView, showInTaskbar: false);
        await Read();
    }

    /// <summary>
    /// 修改建筑楼层
    /// </summary>
    [RelayCommand]
    public async Task Update()
    {
        if (SelectedRow is null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要修改的记录"], nameof(Information));
            return;
        }
        if (!await HasPower(true))
        {
            return;
        }
        var view = Ioc.Default.GetRequiredService<UpdateView>();
        // The Id is set before ShowDialog so the dialog's view model knows which record to edit.
        view.ViewModel.AS<UpdateViewModel>()!.Id = SelectedRow.Id;
        view.ShowDialog(View.ParentView, showInTaskbar: false);
        await Read();
    }

    /// <summary>
    /// 删除建筑楼层
    /// </summary>
    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow is null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要删除的记录"], nameof(Information));
            return;
        }
        // The user confirms before the permission check runs, so a user without permission still
        // sees the confirm prompt.
        if (await View.ParentView.ShowConfirm(L.Text["真的要删除所选的记录吗？"], nameof(Question)) != DialogResult.Yes)
        {
            return;
        }
        if (!await HasPower(true))
        {
            return;
        }
        // The record's Id goes in the URL path; a failed delete leaves the list unreloaded.
        var result = await bclient.PostAsync<bool>($"/Api/BuildingLayer/Delete/{SelectedRow.Id}");
        if (!result.Succeeded)
        {
            await View.ParentView.ShowError(result.Errors, nameof(Error));
            return;
        }
        // The list is reloaded before the success message appears.
        await Read();
        await View.ParentView.ShowInfo(L.Text["删除成功"], nameof(Information));
    }

    /// <summary>
    /// 打印
    /// </summary> 
    [RelayCommand]
    public void Print()
    {
        var reportView = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // The report is built from the view's BuildingLayer grid using the relative rdlc path.
        reportView.ViewModel.AS<WpfReportViewerViewModel>()!.InitReportFromDataGrid(@"Reports\BuildingLayers\BuildingLayer.rdlc", View.AS<BuildingLayerView>()!.BuildingLayer);
        reportView.ShowDialog(View.ParentView);
    }

    /// <summary>
    /// Excel导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<BuildingLayerView>()!.BuildingLayer);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
