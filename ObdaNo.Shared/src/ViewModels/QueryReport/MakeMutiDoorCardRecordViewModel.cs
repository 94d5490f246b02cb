/*
 * Runs the query screen for card-making records of card type 17. Loaded first checks permission 47
 * and, if it is granted, fills the employee filter list and builds an initial query. QueryData
 * only replaces QueryModel with the current filters; the matching page of rows arrives later
 * through QueryDataCallBack, which fills MakeCardRecords. Export sends the same filters directly
 * to the server with paging turned off and writes every returned row to Excel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.QueryReport;
using Furion.Localization;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class MakeMutiDoorCardRecordViewModel : UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;

    public MakeMutiDoorCardRecordViewModel(
        HttpClient httpClient,
        SysPowerServices sysPowerServices)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
    }

    [ObservableProperty] private ObservableCollection<Employees> employees = new ObservableCollection<Employees>();

    [ObservableProperty] private Employees selectedEmployees;

    [ObservableProperty] private DateTime startDate = DateTime.Now.AddMonths(-1);

    [ObservableProperty] private DateTime endDate = DateTime.Now;

    [ObservableProperty] private ObservableCollection<MakeCardRecord> makeCardRecords =
        new ObservableCollection<MakeCardRecord>();

    [ObservableProperty] private string cardCode;

    [ObservableProperty] private string roomName;

    [ObservableProperty] private Visibility emptyDataTemplateVisibility = Visibility.Collapsed;

    /// <summary>
    /// Asks sysPowerServices for permission 47. A failed result returns false, and its errors are
    /// shown only when showError is true.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var resultDto = await sysPowerServices.GetPower(47);

        if (resultDto.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(resultDto.Errors, "Error");
        }


        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // When permission is denied, the no-access page is shown and the employee request is never
        // sent.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }


        var resultEmployeesDto =
            await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!resultEmployeesDto.Succeeded)
        {
            await View.ShowError(resultEmployeesDto.Errors, "Error");
            return;
        }


        // Rebuilds the list with an "all" entry first (EmpID "-1"), followed by the fetched
        // employees. QueryData then builds the first query; SelectedEmployees is still unset at
        // this point, so that query carries a null EmpID.
        Employees.ClearAll().AddItem(new Employees()
            { EmpID = "-1", EmpName = L.Text["全部"] }).AddRange(resultEmployeesDto.Data.ToArray());

        QueryData();
    }

    [ObservableProperty] private MakeCardRecordQueryModel queryModel;

    [RelayCommand]
    public void QueryData()
    {
        // A new object is assigned on every call, so QueryModel changes even when the filters are
        // unchanged. Any filter left null passes through as null.
        QueryModel = new MakeCardRecordQueryModel()
        {
            CardTypeCode = 17,
            RoomName = RoomName,
            CardCode = CardCode,
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<MakeCardRecord> makeCardRecords)
    {
        // The empty-data placeholder shows only when the returned page has zero rows. The existing
        // rows are replaced, not appended to.
        EmptyDataTemplateVisibility = makeCardRecords.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        MakeCardRecords.ClearAll().AddRange(makeCardRecords.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        // The using declaration disposes the loading indicator when Export returns, including the
        // early return on error.
        using var waitControl = View.ShowLoading("Loading");

        // Uses the same filters as QueryData, but DisablePager asks for the whole result set
        // rather than one page.
        var queryDto = new QueryDto<MakeCardRecordQueryModel>(new MakeCardRecordQueryModel
            {
                CardTypeCode = 17,
                RoomName = RoomName,
                CardCode = CardCode,
                EmpID = SelectedEmployees?.EmpID,
                StartDate = StartDate,
                EndDate = EndDate
            }, new PaginationModel()
            {
                DisablePager = true
            }
        );
        var resultDto =
            await httpClient.PostJsonAsync<QueryDto<MakeCardRecordQueryModel>,
                PagerDto<MakeCardRecord>>("/Api/MakeCardRecord/GetMakeCardRecord", queryDto);

        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors, "Error");
            return;
        }

        // The columns come from the view's QueryDataGrid, so View must be a
        // MakeMutiDoorCardRecordView.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this,
            View.AS<MakeMutiDoorCardRecordView>().QueryDataGrid, resultDto.Data.Datas);
    }
}
