/*
 * Drives a two-list floor picker: it loads buildings, then the floors of the chosen building, and
 * lets the user move floors between an unselected list and a selected list. Loaded checks a
 * permission and then reads buildings. Setting SelectedBuilding triggers the floor read, which
 * drops already selected and excluded floors and applies the default selection once. Moves to the
 * selected list obey MaxSelect, and moves back restore each floor's server order from a saved
 * copy. Ok either validates the selection or replaces it with four "255" codes before setting the
 * dialog result.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Common;

/// <summary>楼层选择器</summary>
public partial class LayersSelectorViewModel(HttpClient httpClient, SysPowerServices sysPowerServices) : ViewModelBase
{
    /// <summary>
    /// Cleared and refilled by ReadBuilding.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<Building> buildings = [];

    /// <summary>
    /// Changing this runs OnSelectedBuildingChanged, which reloads the floor lists for the new
    /// building.
    /// </summary>
    [ObservableProperty]
    public Building? selectedBuilding;

    /// <summary>楼宇编码</summary>
    public string? DefaultSelectedBuildingCode { get; set; }

    /// <summary>默认选中的楼层</summary>
    public IEnumerable<BuildingLayer>? DefaultSelectedLayers { get; set; } = null;

    /// <summary>排除的楼层</summary>
    public IEnumerable<BuildingLayer>? ExceptLayers { get; set; } = null;

    /// <summary>未选择的楼层</summary>
    [ObservableProperty]
    public ObservableCollection<BuildingLayer> unSelectLayers = [];

    /// <summary>
    /// The highlighted row of the unselected list, used by the double-click move.
    /// </summary>
    [ObservableProperty]
    public BuildingLayer? selectedUnSelectLayer;

    /// <summary>
    /// The chosen floors. Ok may overwrite this list with four "255" entries.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<BuildingLayer> selectedLayers = [];

    [ObservableProperty]
    public BuildingLayer? selectedSelectedLayer;

    /// <summary>必须选一个选项</summary>
    public bool MustSelect { get; set; } = false;

    /// <summary>最大选择数量</summary>
    public int MaxSelect { get; set; } = 0;

    /// <summary>
    /// Set by Loaded when the defaults match the four-255 pattern. Switching it on empties
    /// SelectedLayers through OnCanOpenAllLayersChanged.
    /// </summary>
    [ObservableProperty]
    public bool canOpenAllLayers = false;

    /// <summary>
    /// Asks sysPowerServices for one fixed permission and returns whether it succeeded, showing the
    /// errors unless showError is false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        //权限验证
        ResultDto resultDto = await sysPowerServices.GetPower((int)Enum_SysPower.修改楼层名称和视频URL);
        if (resultDto.Succeeded)
        {
            return true;
        }
        else
        {
            if (showError)
            {
                await View.ShowError(resultDto.Errors);
            }
            return false;
        }
    }

    /// <summary>
    /// The loading indicator is disposed when the using block ends, including the early return
    /// taken when the permission is denied.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        using (Loading loading = View.ShowLoading())
        {
            //权限验证
            if (!(await HasPower()))
            {
                View.ShowNoAccessPage();
                return;
            }
            // 初始化数据
            if (DefaultSelectedLayers != null)
            {
                if (DefaultSelectedLayers.Count() == 4
                    && DefaultSelectedLayers.Select(l => l.LayerCode).StringJoin(".") == "255.255.255.255")
                {
                    CanOpenAllLayers = true;
                }
            }
            // ReadBuilding sets SelectedBuilding, and the change handler is async void, so the
            // floor read is not awaited inside this loading block.
            await ReadBuilding();
        }
    }

    public async Task ReadBuilding()
    {
        Buildings.Clear();
        ResultDto<List<Building>> resultDtoBuilding = await httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!resultDtoBuilding.Succeeded)
        {
            await View.ShowError(resultDtoBuilding.Errors);
            return;
        }
        Buildings.AddRange([.. resultDtoBuilding.Data]);
        // Falls back to the first building when no code matches or no default is set. With an
        // empty list this stays null and no floors are read.
        SelectedBuilding = Buildings
            .FirstOrDefault(b => b.BuildingCode == DefaultSelectedBuildingCode) ?? Buildings.FirstOrDefault();
    }
    public async Task ReadBuildingLayer()
    {
        if (SelectedBuilding is null || SelectedBuilding.BuildingCode.IsNullOrEmpty())
        {
            return;
        }
        ResultDto<List<BuildingLayer>>? resultDtoBuildingLayer = await httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetAllLayerList", SelectedBuilding);
        if (!resultDtoBuildingLayer.Succeeded)
        {
            await View.ShowError(resultDtoBuildingLayer.Errors);
            return;
        }

        // Keeps the server order so InsertUnSelectLayer can later put floors back in their
        // original position.
        _buildingLayersInOriginalOrder.ClearAll().AddRangeX(resultDtoBuildingLayer.Data);
        IEnumerable<BuildingLayer> unselectLayers = resultDtoBuildingLayer.Data;
        foreach (var selectedLayer in SelectedLayers)
        {
            unselectLayers = unselectLayers.Where(r => r.LayerCode != selectedLayer.LayerCode);
        }

        // 移除排除的楼层
        if (ExceptLayers != null)
        {
            foreach (var exceptLayer in ExceptLayers)
            {
                unselectLayers = unselectLayers.Where(r => r.LayerCode != exceptLayer.LayerCode);
            }
        }
        // 按顺序添加楼层
        UnSelectLayers.ClearAll().AddRange([.. unselectLayers]);

        // The defaults are applied only after the unselected list exists, because they are moved
        // out of it.
        InitDefaultSelectedLayers();
    }

    private readonly List<BuildingLayer> _buildingLayersInOriginalOrder = [];
    /// <summary>
    /// Makes the defaults apply only on the first floor read, so switching buildings later keeps
    /// the user's current selection.
    /// </summary>
    private bool _isInitDefaultSelectedLayers = false;

    /// <summary>
    /// Finds the floor's original index and inserts it before the first unselected item whose
    /// original index is larger. Example: the original order is A,B,C,D and the unselected list is
    /// A,D. C has index 2, A (0) is not larger and D (3) is, so C goes in at position 1, giving
    /// A,C,D. Floors missing from the original list are appended.
    /// </summary>
    private void InsertUnSelectLayer(BuildingLayer buildingLayer)
    {
        int index = _buildingLayersInOriginalOrder.FindIndex(r => r.LayerCode == buildingLayer.LayerCode);
        if (index < 0)
        {
            UnSelectLayers.Add(buildingLayer);
            return;
        }
        for (int i = 0; i < UnSelectLayers.Count; i++)
        {
            if (_buildingLayersInOriginalOrder.FindIndex(r => r.LayerCode == UnSelectLayers[i].LayerCode) > index)
            {
                UnSelectLayers.Insert(i, buildingLayer);
                return;
            }
        }
        UnSelectLayers.Add(buildingLayer);
    }

    public void InitDefaultSelectedLayers()
    {
        if (DefaultSelectedLayers == null || !DefaultSelectedLayers.Any() || _isInitDefaultSelectedLayers)
        {
            return;
        }
        _isInitDefaultSelectedLayers = true;
        foreach (var defaultSelectedLayer in DefaultSelectedLayers)
        {
            // Only defaults that are still in the unselected list move over, in the order of
            // DefaultSelectedLayers. Defaults that were excluded or are unknown are ignored.
            BuildingLayer? sameLayer = UnSelectLayers.FirstOrDefault(r => r.LayerCode == defaultSelectedLayer.LayerCode);
            if (sameLayer != null)
            {
                UnSelectLayers.Remove(sameLayer);
                SelectedLayers.Add(sameLayer);
            }
        }
    }

    /// <summary>全部移动到右边</summary>
    [RelayCommand]
    public async Task MoveAllToRight()
    {
        if (UnSelectLayers.Count == 0)
        {
            return;
        }
        // The move is all or nothing. Example: with MaxSelect 5, three selected and four
        // unselected, the total is 7 > 5, so an error is shown and nothing moves. A MaxSelect of 0
        // means no limit.
        if (MaxSelect > 0 && SelectedLayers.Count + UnSelectLayers.Count > MaxSelect)
        {
            await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", MaxSelect]);
            return;
        }
        SelectedLayers.AddRange([.. UnSelectLayers]);
        UnSelectLayers.Clear();
    }

    /// <summary>移动到右边</summary>
    [RelayCommand]
    public async Task MoveToRight(string layerCode)
    {
        // The limit is checked before the lookup, so the error appears even when layerCode matches
        // nothing.
        if (MaxSelect > 0 && SelectedLayers.Count + 1 > MaxSelect)
        {
            await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", MaxSelect]);
            return;
        }
        BuildingLayer? unSelectLayer = UnSelectLayers.FirstOrDefault(r => r.LayerCode == layerCode);
        if (unSelectLayer != null)
        {
            SelectedLayers.Add(unSelectLayer);
            UnSelectLayers.Remove(unSelectLayer);
        }
    }

    /// <summary>鼠标双击移动到右边</summary>
    [RelayCommand]
    public async Task MouseDoubleClickMoveToRight()
    {
        if (SelectedUnSelectLayer == null)
        {
            return;
        }

        if (MaxSelect > 0 && SelectedLayers.Count + 1 > MaxSelect)
        {
            await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", MaxSelect]);
            return;
        }

        // Looks the floor up again by LayerCode instead of moving SelectedUnSelectLayer directly.
        BuildingLayer? unSelectLayer = UnSelectLayers.FirstOrDefault(r => r.LayerCode == SelectedUnSelectLayer.LayerCode);
        if (unSelectLayer != null)
        {
            SelectedLayers.Add(unSelectLayer);
            UnSelectLayers.Remove(unSelectLayer);
        }
    }

    /// <summary>全部移动到左边</summary>
    [RelayCommand]
    public void MoveAllToLeft()
    {
        if (SelectedLayers.Count == 0)
        {
            return;
        }
        // The copy is needed because SelectedLayers is cleared before the floors are reinserted
        // one by one.
        BuildingLayer[] buildingLayers = [.. SelectedLayers];
        SelectedLayers.Clear();
        foreach (BuildingLayer buildingLayer in buildingLayers)
        {
            InsertUnSelectLayer(buildingLayer);
        }
    }

    /// <summary>移动到左边</summary>
    [RelayCommand]
    public void MoveToLeft(string layerCode)
    {
        BuildingLayer? selectLayer = SelectedLayers.FirstOrDefault(r => r.LayerCode == layerCode);
        if (selectLayer != null)
        {
            SelectedLayers.Remove(selectLayer);
            InsertUnSelectLayer(selectLayer);
        }
    }

    /// <summary>鼠标双击移动到左边</summary>
    [RelayCommand]
    public void MouseDoubleClickMoveToLeft()
    {
        if (SelectedSelectedLayer == null)
        {
            return;
        }
        BuildingLayer? selectLayer = SelectedLayers.FirstOrDefault(r => r.LayerCode == SelectedSelectedLayer.LayerCode);
        if (selectLayer != null)
        {
            SelectedLayers.Remove(selectLayer);
            InsertUnSelectLayer(selectLayer);
        }
    }

    [RelayCommand]
    public async Task Ok()
    {
        // 如果选择了允许打开所有楼层，则配置ip为:255.255.255.255
        if (CanOpenAllLayers)
        {
            // Replaces the selection with four new layers coded "255", skipping the MustSelect and
            // MaxSelect checks.
            SelectedLayers.ClearAll().AddItem(new BuildingLayer { LayerCode = "255" }).AddItem(new BuildingLayer { LayerCode = "255" }).AddItem(new BuildingLayer { LayerCode = "255" }).AddItem(new BuildingLayer { LayerCode = "255" });
        }
        else
        {
            //验证
            if (MustSelect && SelectedLayers.Count == 0)
            {
                await View.ShowError(L.Text["至少只需选择一个楼层"]);
                return;
            }
            // Repeats the limit check, because the defaults are added to SelectedLayers without
            // checking MaxSelect.
            if (MaxSelect > 0 && SelectedLayers.Count > MaxSelect)
            {
                await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", MaxSelect]);
                return;
            }
        }
        // Only reached when the checks pass or the all-floors option is on.
        View.DialogResult = true;
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }


    /// <summary>
    /// Because this handler is async void, every exception from the floor read is caught here and
    /// shown to the user rather than escaping.
    /// </summary>
    async partial void OnSelectedBuildingChanged(Building? oldValue, Building? newValue)
    {
        try
        {
            if (newValue == null)
            {
                return;
            }

            // 读取楼层 
            await ReadBuildingLayer();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Only switching the flag on acts, moving every selected floor back. Switching it off leaves
    /// both lists unchanged.
    /// </summary>
    partial void OnCanOpenAllLayersChanged(bool oldValue, bool newValue)
    {
        if (CanOpenAllLayers)
        {
            // 所有楼层都移动到左边
            MoveAllToLeft();
        }
    }
}
