/*
 * Loads and shows early-warning bills, filtered by building, floor layer and room name, and
 * exports them to Excel. On load the view model fills the building list, then the layer list, then
 * runs the query. Picking a building reloads the layer list for it. Each server call posts to an
 * API path on the shared HttpClient. A failed result is shown as an error and leaves the list as
 * it was.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Views.QueryReport;
using Furion;
using Furion.UnifyResult;
using MiniExcelLibs;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Base;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class EarlyWarningLongRentingViewModel:ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;

    public EarlyWarningLongRentingViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
        TitleVisibility = Visibility.Collapsed;
        Buildings = new ObservableCollection<Building>();
        BuildingLayers = new ObservableCollection<BuildingLayer>();
        BillInfoDtos = new ObservableCollection<BillInfoDto>();
        EmptyDataTemplateVisibility = Visibility.Collapsed;
    }

    [ObservableProperty]
    public partial Visibility TitleVisibility { get; set; }



    [ObservableProperty] 
    public partial ObservableCollection<Building> Buildings { get; set; }

    [ObservableProperty]
    public partial Building SelectedBuilding { get; set; }

    /// <summary>
    /// Generated hook that runs when SelectedBuilding changes. Because the method is async void, no
    /// caller can await it or catch its exceptions, so they are caught here and shown instead.
    /// </summary>
    async partial void OnSelectedBuildingChanged(Building oldValue, Building newValue)
    {
        try
        {
            if (newValue == null)
            {
                return;
            }
            await ReadBuildingLayer();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }


    public async Task ReadBuilding()
    {
        // The list is refilled from scratch. The first entry is an "all" placeholder with Id -1
        // and an empty BuildingCode, and the server's buildings are added after it.
        Buildings.ClearAll().Add(new Building() { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });
        var result = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
        }
        else
        {
             Buildings.AddRange(result.Data.ToArray());
        }
    }



    [ObservableProperty]
    public partial ObservableCollection<BuildingLayer> BuildingLayers { get; set; }

    [ObservableProperty] 
    public partial BuildingLayer SelectedBuildingLayer { get; set; }

    [ObservableProperty]
    public partial string RoomName { get; set; }
    public async Task ReadBuildingLayer()
    {
        // The "all" layer entry is always added first. It stays the only entry when no building is
        // selected or the "all" building (empty code) is picked, because the method returns before
        // calling the server.
        BuildingLayers.ClearAll().Add(new BuildingLayer() { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });
        // The check on the empty code stops the "all" placeholder from being sent as a real
        // building.
        if (SelectedBuilding == null || string.IsNullOrEmpty(SelectedBuilding.BuildingCode))
        {
            return;
        }
        var result = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetLayerList",
            SelectedBuilding);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
        }
        else
        {
            BuildingLayers.AddRange(result.Data.ToArray());
        }
    }


    [ObservableProperty]

    public partial ObservableCollection<BillInfoDto> BillInfoDtos { get; set; }

    /// <summary>
    /// The order matters. Buildings come first, then layers, which depend on SelectedBuilding, then
    /// the bill query, which reads both selections.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        await ReadBuilding();
        await ReadBuildingLayer();
        await QueryData();
    }



    [ObservableProperty]
    public partial Visibility EmptyDataTemplateVisibility { get; set; }

    [RelayCommand]
    public async Task QueryData()
    {
        // Whichever building and layer are selected, the "all" placeholders included, pass their
        // codes as they are. A null selection passes null.
        var qm = new BillInfoQueryModel()
        {
            BuildingCode = SelectedBuilding?.BuildingCode,
            LayerCode = SelectedBuildingLayer?.LayerCode,
            RoomName = RoomName,
        };

        // The loading indicator is disposed when the method exits, on success or on failure.
        using var l = View.ParentView.ShowLoading();
        var result = await _httpClient.PostJsonAsync< BillInfoQueryModel,List<BillInfoDto>>("/Api/BillInfo/GetEarlyWarningBillInfos", qm);
        if (!result.Succeeded)
        {
            await View.ParentView.ShowError(result.Errors);
        }
        else
        {
            BillInfoDtos.ClearAll().AddRange(result.Data.ToArray());
            // For example, if the server returns 0 bills, the empty-data template is shown. If it
            // returns 3, the template is hidden.
            EmptyDataTemplateVisibility = BillInfoDtos.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        
        }
    }

    [RelayCommand]

    public async Task Export()
    {
        // Exports whatever the view's QueryDataGrid currently displays.
        await ExcelHelper.ExportExcelFromDataGrid(this,View.AS<EarlyWarningLongRentingView>().QueryDataGrid);
    }

}
