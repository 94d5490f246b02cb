/*
 * Loads and shows a filterable report of card-making records and exports it to Excel. On load it
 * checks a permission, fills the employee, card-type and door-type pick lists, then calls
 * QueryData. QueryData only builds a query model from the filter fields and assigns it to
 * QueryModel. QueryDataCallBack receives a page of records, refreshes the grid rows and toggles
 * the empty-data placeholder. Export sends the same filters to the server with paging disabled and
 * writes every returned row to Excel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class OperatorReportViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{

    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;
    private readonly CardType cardType;
    private readonly DoorType doorType;

    public OperatorReportViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, CardType cardType, DoorType doorType)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.cardType = cardType;
        this.doorType = doorType;

        Employees = [];
        KeyCardTypes = [];

        // The default range runs from one month back to today, with both ends at midnight because
        // of .Date; on the 15th of a month, StartDate is the 15th of the month before.
        StartDate = DateTime.Now.Date.AddMonths(-1);
        EndDate = DateTime.Now.Date;

        MakeCardRecords = [];
        // The placeholder stays hidden until a callback reports zero rows.
        EmptyDataTemplateVisibility = Visibility.Collapsed;
        DoorTypes = [];
    }

    [ObservableProperty]
    public partial ObservableCollection<Employees> Employees { get; set; }
    [ObservableProperty]
    public partial Employees? SelectedEmployees { get; set; }
    [ObservableProperty]
    public partial ObservableCollection<SysType> KeyCardTypes { get; set; }
    [ObservableProperty]
    public partial SysType? SelectedKeyCardType { get; set; }

    [ObservableProperty]
    public partial string? CardCode { get; set; }
    [ObservableProperty]
    public partial string? RoomName { get; set; }
    [ObservableProperty]
    public partial DateTime StartDate { get; set; }
    [ObservableProperty]
    public partial DateTime EndDate { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<MakeCardRecord> MakeCardRecords { get; set; }
    [ObservableProperty]
    public partial Visibility EmptyDataTemplateVisibility { get; set; }
    [ObservableProperty]
    public partial ObservableCollection<SysType> DoorTypes { get; set; }

    /// <summary>
    /// Asks for permission 32 with an empty second argument and returns true on success; on failure
    /// it shows the errors only when showError is true, then returns false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var powerRes = await sysPowerServices.GetPower(32, "");

        if (powerRes.Succeeded)
        {
            return true;
        }
        else
        {
            if (showError)
                await View.ShowError(powerRes.Errors, "Error");
        }

        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission the no-access page is shown, and none of the lists are loaded.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }
        var res = await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!res.Succeeded)
        {
            await View.ShowError(res.Errors, "Error");
            return;
        }
        // The "all" entry with EmpID "-1" goes first, so choosing it sends "-1" as EmpID, while
        // leaving the selection empty sends null.
        Employees.ClearAll().AddItem(new Employees { EmpID = "-1", EmpName = L.Text["全部"] })
                    .AddRange(res.Data!.ToArray());

        // Card types get the same kind of leading "all" entry, with TypeCode -1.
        KeyCardTypes.ClearAll().AddItem(new SysType { TypeCode = -1, TypeName = L.Text["全部"] }).
                        AddRange(cardType.Items.ToArray());

        // Door types get no "all" entry.
        DoorTypes.ClearAll().AddRange(doorType.Items.ToArray());
        // The first query uses the default month range and no selections.
        QueryData();
    }

    [ObservableProperty]
    public partial MakeCardRecordQueryModel QueryModel { get; set; }

    [RelayCommand]
    public void QueryData()
    {
        // A new model is built from the current field values on every call.
        QueryModel = new MakeCardRecordQueryModel()
        {
            CardTypeCode = SelectedKeyCardType?.TypeCode,
            RoomName = RoomName,
            CardCode = CardCode,
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate,
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<MakeCardRecord> makeCardRecords)
    {
        // An empty Datas list shows the placeholder; any rows hide it.
        EmptyDataTemplateVisibility = makeCardRecords.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        MakeCardRecords.ClearAll().AddRange(makeCardRecords.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        // The loading indicator is disposed when the block exits, including the early return after
        // an error.
        using (var loading = View.ShowLoading("Loading"))
        {
            // The filters are rebuilt from the fields rather than taken from QueryModel, so the
            // export follows the current inputs even if QueryData has not run since they changed.
            // DisablePager is set so that paging is disabled for this request.
            var qVm = new QueryDto<MakeCardRecordQueryModel>(new MakeCardRecordQueryModel()
            {
                CardTypeCode = SelectedKeyCardType?.TypeCode,
                RoomName = RoomName,
                CardCode = CardCode,
                EmpID = SelectedEmployees?.EmpID,
                StartDate = StartDate,
                EndDate = EndDate,
            }, new PaginationModel()
            {
                DisablePager = true
            });
            var makeCardRecordsRes = await httpClient.PostJsonAsync<QueryDto<MakeCardRecordQueryModel>, PagerDto<MakeCardRecord>>("/Api/MakeCardRecord/GetMakeCardRecord", qVm);
            if (!makeCardRecordsRes.Succeeded)
            {
                await View.ShowError(makeCardRecordsRes.Errors, "Error");
                return;
            }
            // The view is cast to OperatorReportView to reach its QueryDataGrid, which is passed
            // to the Excel helper along with the returned rows.
            await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<Views.QueryReport.OperatorReportView>().QueryDataGrid, makeCardRecordsRes.Data!.Datas);
        }
    }

}
