/*
 * Manages the list of card consume types. On load it checks power 52 through SysPowerServices and
 * either shows a no-access page or fetches every record from the API into CardConsumeTypes. Create
 * and Update open a dialog, Delete posts to the API, and each re-checks power first and reloads
 * the list with Read afterwards. Print and Export both work from the view's CardConsumeType grid.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeTypes;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.Views.ConsumeService.ConsumeTypes;
using ObdaNo.Shared.Views.ReportViewer;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using ObdaNo.Shared.Services;
using Furion.Localization;
using System;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.ConsumeService;

public partial class ConsumeTypeViewModel(HttpClient httpClient, SysPowerServices sysPowerServices) : UserControlViewModelBase
{
    [ObservableProperty]
    private ObservableCollection<CardConsumeType> cardConsumeTypes = [];

    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility = Visibility.Hidden;

    [ObservableProperty]
    private CardConsumeType? selectedRow;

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
    /// Any unsuccessful result returns false, showing its errors first unless showError is false.
    /// Callers simply stop on false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var result = await sysPowerServices.GetPower(52, "");
        if (result.Succeeded)
        {
            return true;
        }
        if (showError)
        {
            await View.ShowError(result.Errors, "Error");
        }
        return false;
    }

    [RelayCommand]
    public async Task Read()
    {
        // The loading indicator is disposed when Read returns, also on the early return after an
        // error.
        using var loading = View.ShowLoading("Loading");
        var result = await httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        // The collection is cleared before adding, so reloading after each dialog never duplicates
        // rows. On failure the old rows stay shown.
        CardConsumeTypes.ClearAll().AddRange(result.Data.ToArray());
        // The empty-data template shows only when zero records came back.
        EmptyDataTemplateVisibility = CardConsumeTypes.Count > 0 ? Visibility.Hidden : Visibility.Visible;
    }

    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower())
        {
            return;
        }
        // Read runs only after the dialog call returns, so the list reflects whatever the dialog
        // changed.
        Ioc.Default.GetRequiredService<CreateView>().ShowDialog((Window)View.ParentView);
        await Read();
    }

    [RelayCommand]
    public async Task Update()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"], "Information");
            return;
        }
        if (!await HasPower())
        {
            return;
        }
        var view = Ioc.Default.GetRequiredService<UpdateView>();
        // The selected record's Id is handed to the update view model before the dialog opens.
        view.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        view.ShowDialog((Window)View.ParentView);
        await Read();
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"], "Information");
            return;
        }
        // Checks run in order: selection, then the user's confirmation, then power. Anything other
        // than Yes cancels without calling the API.
        if (await View.ShowConfirm(L.Text["是否确定要删除所选记录?"], "Question") != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }
        if (!await HasPower())
        {
            return;
        }
        var result = await httpClient.PostAsync<bool>($"/Api/CardConsumeType/Delete/{SelectedRow.Id}");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        // The list is reloaded before the success message, so the deleted row is already gone when
        // the message appears.
        await Read();
        await View.ShowInfo(L.Text["删除成功"], "Information");
    }

    [RelayCommand]
    public void Print()
    {
        var view = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // The report uses the relative RDLC path and takes its data from the view's
        // CardConsumeType grid.
        view.ViewModel.AS<WpfReportViewerViewModel>().InitReportFromDataGrid("Reports\\CardConsumeTypes\\CardConsumeType.rdlc", View.AS<Views.ConsumeService.ConsumeTypeView>().CardConsumeType);
        view.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<Views.ConsumeService.ConsumeTypeView>().CardConsumeType);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }

}
