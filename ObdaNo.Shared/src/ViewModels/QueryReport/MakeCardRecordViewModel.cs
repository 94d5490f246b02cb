/*
 * Runs the card-issuing record report: a permission check, then filter lists for card type, door
 * type and employee, then queries and Excel export. Loaded checks permission, fills the filter
 * lists from injected type lists and an employee request, and then calls QueryData. QueryData only
 * publishes a MakeCardRecordQueryModel built from the filter properties. Result pages arrive
 * through QueryDataCallBack. Export sends the same filters with paging disabled, then writes the
 * returned rows through the view's grid.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.QueryReport;
using Furion.Localization;
using Furion.UnifyResult;
using WinWpf.Shared;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Controls;
using Z.ExtensionMethods.VB;
using SysType = Domain.Shared.SysType;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class MakeCardRecordViewModel : UserControlViewModelBase
{
    private readonly System.Net.Http.HttpClient _httpClient;

    private readonly SysPowerServices _sysPowerServices;

    private readonly ObdaNo.Domain.Shared.CardType _cardType;

    private readonly ObdaNo.Domain.Shared.DoorType _doorType;

    [ObservableProperty]
    private Visibility _titleVisibility = Visibility.Hidden;

    [ObservableProperty]
    private ObservableCollection<Employees> _employees = new ObservableCollection<Employees>();

    [ObservableProperty]
    private Employees? _selectedEmployees;

    [ObservableProperty]
    private ObservableCollection<SysType> _keyCardTypes = new ObservableCollection<SysType>();

    [ObservableProperty]
    private SysType? _selectedKeyCardType;

    [ObservableProperty] private string? _cardCode;

    [ObservableProperty] private string? _roomName;

    /// <summary>
    /// The default date range runs from one month before today to today, with both values truncated
    /// to midnight.
    /// </summary>
    [ObservableProperty] private DateTime _startDate = DateTime.Now.Date.AddMonths(-1);

    [ObservableProperty] private DateTime _endDate = DateTime.Now.Date;

    [ObservableProperty]
    private ObservableCollection<MakeCardRecord> _makeCardRecords = new ObservableCollection<MakeCardRecord>();

    /// <summary>
    /// Becomes Visible only when the page most recently passed to QueryDataCallBack holds no rows.
    /// </summary>
    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility = Visibility.Hidden;


    [ObservableProperty]
    private ObservableCollection<SysType> _doorTypes = new ObservableCollection<SysType>();

    public MakeCardRecordViewModel(System.Net.Http.HttpClient httpClient, SysPowerServices sysPowerServices,
        ObdaNo.Domain.Shared.CardType cardType, ObdaNo.Domain.Shared.DoorType doorType)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _cardType = cardType;
        _doorType = doorType;
    }

    /// <summary>
    /// Returns whether the permission request succeeded. Callers can pass false to get the result
    /// without the error dialog.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var hasPower = await _sysPowerServices.GetPower(29, "");
        if (hasPower.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(hasPower.Errors, "Error");
        }

        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission, the no-access page replaces the view and none of the lists are
        // filled.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }
        
        // A leading entry with TypeCode -1 and a localized label is added before the real card
        // types, so the selector has an extra first choice.
        KeyCardTypes.ClearAll().AddItem(new SysType{TypeCode = -1, TypeName = L.Text["全部"]}).AddRange(_cardType.Items.ToArray());

        DoorTypes.ClearAll().AddRange(_doorType.Items.ToArray());

        // If this request fails, Loaded returns before QueryData, so no initial query model is
        // set.
        var employees =
            await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1", null);
        if (!employees.Succeeded)
        {
            await View.ShowError(employees.Errors, "Error");
            return;
        }

        // The employee list gets the same kind of leading entry, here with EmpID "-1".
        Employees.ClearAll().AddItem(new Employees{EmpID = "-1", EmpName = L.Text["全部"]}).AddRange(employees.Data.ToArray());

        QueryData();
    }

    /// <summary>
    /// Replaced as a whole object on every QueryData call, so each call raises a change
    /// notification even when the filters are unchanged.
    /// </summary>
    [ObservableProperty] private MakeCardRecordQueryModel? _queryModel;

    [RelayCommand]
    public void QueryData()
    {
        // Reads the filters at call time. Null selections pass null codes, and choosing a leading
        // entry passes its -1 value.
        QueryModel = new MakeCardRecordQueryModel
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
        // The empty-state flag is set from the page's own row count before the grid collection is
        // replaced.
        EmptyDataTemplateVisibility = makeCardRecords.Datas.Count == 0 ? Visibility.Visible : Visibility.Hidden;
        MakeCardRecords.ClearAll().AddRange(makeCardRecords.Datas.ToArray());
    }


    [RelayCommand]
    public async Task Export()
    {
        // The loading indicator is disposed when the method exits, including the early return
        // after an error.
        using var loading = View.ShowLoading("Loading");
        // Builds the same filter model as QueryData, but sets DisablePager, so the request is not
        // restricted to a single page.
        var query = new QueryDto<MakeCardRecordQueryModel>(
            new MakeCardRecordQueryModel
            {
                CardTypeCode = SelectedKeyCardType?.TypeCode,
                RoomName = RoomName,
                CardCode = CardCode,
                EmpID = SelectedEmployees?.EmpID,
                StartDate = StartDate,
                EndDate = EndDate,
            },
            new PaginationModel
            {
                DisablePager = true
            });
        var result =
            await _httpClient.PostJsonAsync<QueryDto<MakeCardRecordQueryModel>, PagerDto<MakeCardRecord>>(
                "/Api/MakeCardRecord/GetMakeCardRecord", query);

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }
        // The export uses the view's QueryDataGrid together with the full fetched rows, not the
        // rows currently shown in MakeCardRecords.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<MakeCardRecordView>().QueryDataGrid, result.Data.Datas);
    }
}
