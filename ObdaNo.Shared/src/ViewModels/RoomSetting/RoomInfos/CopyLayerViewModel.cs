/*
 * Runs a dialog that copies one building layer onto another. Loading fills two identical building
 * lists. Choosing a source building loads its layers and selects the first one. Choosing a target
 * building loads all of its layers, then selects the layer whose code matches the server's highest
 * layer code. OkAsync posts both selections as one copy request and then selects the target layer
 * again.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Others;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class CopyLayerViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private readonly HttpClient _httpClient;
    [ObservableProperty] private ObservableCollection<Building> _sourceBuildings;
    [ObservableProperty]
    private Building? _selectedSourceBuilding;

    /// <summary>
    /// Runs whenever the selection changes, including when ReadBuilding sets it. No load is started
    /// for a null selection. The handler is async void, so whoever sets the property does not wait
    /// for the layer list.
    /// </summary>
    async partial void OnSelectedSourceBuildingChanged(Building? oldValue, Building? newValue)
    {
        if (SelectedSourceBuilding == null)
        {
            return;
        }

        // The task field is passed by reference for as long as the load runs, and the completion
        // source is disposed when this method returns.
        using var completionSource = new AwaitableCompletionSource(ref SelectedSourceBuildingTask);
        await ReadSourceBuildingLayer(SelectedSourceBuilding);
    }

    public Task? SelectedSourceBuildingTask;

    private int _sourceLayerRequest;

    /// <summary>
    /// Clears the list at once, so the view never shows layers from the previously selected
    /// building while the request is pending.
    /// </summary>
    public async Task ReadSourceBuildingLayer(Building building)
    {
        SourceBuildingLayers.Clear();
        // Each call takes a new number. If call A takes 1 and call B takes 2 before A's reply
        // arrives, A sees 1 != 2 and drops its result, so only the latest building's layers are
        // shown.
        var request = ++_sourceLayerRequest;
        var results = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetLayerList", building);
        if (request != _sourceLayerRequest)
        {
            return;
        }
        if (!results.Succeeded)
        {
            await View.ShowError(results.Errors, "Error");
            return;
        }
        
        SourceBuildingLayers.AddRange(results.Data.ToArray());
        // Selects the first layer, or null when the building has none.
        SelectedSourceBuildingLayer = SourceBuildingLayers.FirstOrDefault();
    }
    
    [ObservableProperty] private ObservableCollection<BuildingLayer> _sourceBuildingLayers;
    [ObservableProperty]
    private BuildingLayer? _selectedSourceBuildingLayer;
    [ObservableProperty] private ObservableCollection<Building> _targetBuildings;

    [ObservableProperty]
    private Building? _selectedTargetBuilding;

    async partial void OnSelectedTargetBuildingChanged(Building? oldValue, Building? newValue)
    {
        if (SelectedTargetBuilding == null)
        {
            return;
        }

        using var completionSource = new AwaitableCompletionSource(ref SelectedTargetBuildingTask);
        await ReadTargetBuildingLayer(SelectedTargetBuilding);
    }

    public Task? SelectedTargetBuildingTask;
    
    private int _targetLayerRequest;

    /// <summary>
    /// Uses the same stale-reply guard as the source side. It asks a different endpoint, which
    /// returns all layers, and then picks the default layer through ReadMaxLayerCode.
    /// </summary>
    public async Task ReadTargetBuildingLayer(Building building)
    {
        var request = ++_targetLayerRequest;
        TargetBuildingLayers.Clear();
        var results = await _httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetAllLayerList", building);
        if (request != _targetLayerRequest)
        {
            return;
        }
        if (!results.Succeeded)
        {
            await View.ShowError(results.Errors, "Error");
            return;
        }
        
        TargetBuildingLayers.AddRange(results.Data.ToArray());
        await ReadMaxLayerCode(building);
    }
    
    public async Task ReadMaxLayerCode(Building building)
    {
        // The building code is sent in the URL path, not in the body.
        var maxLayerCode = await _httpClient.PostAsync<short>($"/Api/RoomInfo/ReadMaxLayerCode/{building.BuildingCode}");
        if (!maxLayerCode.Succeeded)
        {
            await View.ShowError(maxLayerCode.Errors, "Error");
            return;
        }
        
        // The returned number is left-padded with zeros to three characters before comparing it
        // with LayerCode, so 5 becomes "005". If no loaded layer matches, the selection becomes
        // null.
        SelectedTargetBuildingLayer = TargetBuildingLayers.FirstOrDefault(l => l.LayerCode == maxLayerCode.Data.PadLeft(3, '0'));
    }
    
    [ObservableProperty] private ObservableCollection<BuildingLayer> _targetBuildingLayers;
    [ObservableProperty]
    private BuildingLayer? _selectedTargetBuildingLayer;

    /// <summary>
    /// The collections are created here because the load methods call Clear and AddRange on them
    /// without a null check.
    /// </summary>
    public CopyLayerViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
        _sourceBuildings = [];
        _sourceBuildingLayers = [];
        _targetBuildings = [];
        _targetBuildingLayers = [];
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        await ReadBuilding();
    }

    public async Task ReadBuilding()
    {
        var results = await _httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!results.Succeeded)
        {
            await View.ShowError(results.Errors, "Error");
            return;
        }
        
        var building = results.Data.ToArray();

        // Both lists get the same building objects. Setting each selection fires its change
        // handler, which starts that side's layer load.
        SourceBuildings.AddRange(building);
        SelectedSourceBuilding = SourceBuildings.FirstOrDefault();
        
        TargetBuildings.AddRange(building);
        SelectedTargetBuilding = TargetBuildings.FirstOrDefault();
    }
    
    [RelayCommand]
    private async Task OkAsync()
    {
        // The loading indicator stays up until the method returns on any path.
        using var loading = this.ShowLoading("Loading");

        if (SelectedSourceBuilding == null || SelectedSourceBuildingLayer == null)
        {
            await View.ShowError(L.Text["请选择源楼栋和楼层"], "Error");
            return;
        }

        if (SelectedTargetBuilding == null || SelectedTargetBuildingLayer == null)
        {
            await View.ShowError(L.Text["请确定目标楼栋楼层"], "Error");
            return;
        }

        var dto = new CopyLayerDto(SelectedSourceBuilding, SelectedSourceBuildingLayer, 
            SelectedTargetBuilding, SelectedTargetBuildingLayer);

        // The reply's Message is shown to the user on success.
        var result = await _httpClient.PostJsonAsync<CopyLayerDto, string>("/Api/RoomInfo/CopyLayer", dto);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        await View.ShowInfo(result.Message, "Information");
        // Only the selection is refreshed. The target layer list is not reloaded, so the new
        // highest layer is selected only if it is already in that list.
        await ReadMaxLayerCode(SelectedTargetBuilding);
    }
}
