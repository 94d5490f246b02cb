/*
 * Manages paper types: it loads all of them into a grid and offers create, update, delete, print,
 * export and close commands. Loaded, Create, Update and Delete first pass through HasPower, which
 * asks SysPowerServices for permission 55. If Loaded lacks that permission, the page is replaced
 * by a no-access view and no data is read. Create and Update resolve dialogs from the Ioc
 * container and reload the list once ShowDialog returns, whether or not anything changed. Print
 * and Export both work from the view's PaperType data grid, not directly from the collection.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.SysManagement.PaperTypes;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.SysManagement;
using ObdaNo.Shared.Views.SysManagement.PaperTypes;
using Furion.Localization;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class PaperTypeViewModel : UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;

    [ObservableProperty] private ObservableCollection<PaperType> _paperTypes = [];
    [ObservableProperty] private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;
    [ObservableProperty] private PaperType _selectedRow;

    public PaperTypeViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        await Read();
    }

    /// <summary>
    /// Returns true only when the permission check succeeds. With showError left at its default of
    /// true, the server's errors are shown on the parent view before it returns false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var re = await _sysPowerServices.GetPower(55);

        if (re.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ParentView.ShowError(re.Errors);
        }

        return false;
    }

    [RelayCommand]
    public async Task Read()
    {
        var loading = View.ParentView.ShowLoading();

        try
        {
            var re = await _httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");

            if (!re.Succeeded)
            {
                await View.ParentView.ShowError(re.Errors);
                return;
            }

            // ClearAll followed by AddRange replaces the rows in one chained expression, so a
            // reread does not duplicate entries; if the read above fails, the old rows stay.
            PaperTypes.ClearAll().AddRange(re.Data.ToArray());
            EmptyDataTemplateVisibility = PaperTypes.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        finally
        {
            loading?.Dispose();
        }
    }

    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower())
        {
            return;
        }

        Ioc.Default.GetRequiredService<CreateView>().ShowDialog(View.ParentView);
        await Read();
    }

    [RelayCommand]
    public async Task Update()
    {
        // The selection is checked before the permission call, so nothing reaches the server when
        // no row is chosen.
        if (SelectedRow == null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }

        if (!await HasPower())
        {
            return;
        }

        var c = Ioc.Default.GetRequiredService<UpdateView>();
        // The Id is set before ShowDialog so that the update view model already holds the selected
        // record's Id when the dialog opens.
        c.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        c.ShowDialog(View.ParentView);

        await Read();
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"]);
            return;
        }

        var re = await View.ShowConfirm(L.Text["是否确定要删除所选记录?"]);

        if (re != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // Permission is checked only after the user confirms, so a user without rights still sees
        // the confirmation before the denial error.
        if (!await HasPower())
        {
            return;
        }

        var result = await _httpClient.PostAsync<bool>($"/Api/PaperType/Delete/{SelectedRow.Id}");

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        // The list is reloaded before the success message is shown.
        await Read();
        await View.ShowInfo(L.Text["删除成功"]);
    }

    [RelayCommand]
    public void Print()
    {
        var v = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        v.ViewModel.AS<WpfReportViewerViewModel>().InitReportFromDataGrid("Reports\\PaperTypes\\PaperType.rdlc", View.AS<PaperTypeView>().PaperType);
        v.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<PaperTypeView>().PaperType);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
