/*
 * Edits one employee's access rights in three checkable lists: system functions, buildings and
 * card consume types. Loaded fetches the current lists for SelectedEmployees, which must be set
 * beforehand, then runs each row-click handler so the tri-state "check all" flags match the loaded
 * rows. Changing a flag pushes true or false down to every row, while the row handlers pull the
 * flag back up from the rows. OkAsync asks for confirmation, posts all three lists back and closes
 * the view on success.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.Employees;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using Furion.Localization;
using Loading = WinWpf.Shared.Controls.Loading;

namespace ObdaNo.Shared.ViewModels.SysManagement.Employeess;

public partial class AccessManageViewModel : ViewModelBase
{
    private readonly HttpClient httpClient;

    public AccessManageViewModel(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    [ObservableProperty] private ObservableCollection<SysFunctionsAccessDto> sysFunctionsAccess = [];

    [ObservableProperty] private bool? isCheckedAllSysFunctionsAccess = false;

    public RoutedEventHandler SysFunctionsAccessRowClickHandle => (_, _) =>
    {
        // Maps the number of checked rows to the tri-state header: none gives false, all give
        // true, anything else null. For example, 2 of 5 checked yields null. An empty list gives
        // false, because the 0 case matches first.
        var isChecked = SysFunctionsAccess.Count(r => r.IsChecked) switch
        {
            0 => false,
            var count when count == SysFunctionsAccess.Count => (bool?)true,
            _ => null
        };
        if (IsCheckedAllSysFunctionsAccess == isChecked)
        {
            return;
        }

        // Sets the backing field rather than the generated property so
        // OnIsCheckedAllSysFunctionsAccessChanged does not run and overwrite the rows the user
        // just set. The manual notification still refreshes the header checkbox.
        isCheckedAllSysFunctionsAccess = isChecked;
        OnPropertyChanged(nameof(IsCheckedAllSysFunctionsAccess));
    };

    [ObservableProperty] private ObservableCollection<BuildingAccessDto> buildingAccess = [];

    [ObservableProperty] private bool? isCheckedAllBuildingAccess = false;

    public RoutedEventHandler BuildingAccessRowClickHandle => (_, _) =>
    {
        var isChecked = BuildingAccess.Count(r => r.IsChecked) switch
        {
            0 => false,
            var count when count == BuildingAccess.Count => (bool?)true,
            _ => null
        };
        if (IsCheckedAllBuildingAccess == isChecked)
        {
            return;
        }

        // Bypasses the property setter for the same reason as the function list, so the building
        // rows keep their individual states.
        isCheckedAllBuildingAccess = isChecked;
        OnPropertyChanged(nameof(IsCheckedAllBuildingAccess));
    };

    [ObservableProperty] private ObservableCollection<CardConsumeTypeAccessDto> cardConsumeTypeAccess = [];

    [ObservableProperty] private bool? isCheckedAllCardConsumeTypeAccess = false;

    public RoutedEventHandler CardConsumeTypeAccessRowClickHandle => (_, _) =>
    {
        var isChecked = CardConsumeTypeAccess.Count(r => r.IsChecked) switch
        {
            0 => false,
            var count when count == CardConsumeTypeAccess.Count => (bool?)true,
            _ => null
        };
        if (IsCheckedAllCardConsumeTypeAccess == isChecked)
        {
            return;
        }

        // Bypasses the property setter for the same reason, so the card consume type rows are not
        // overwritten.
        isCheckedAllCardConsumeTypeAccess = isChecked;
        OnPropertyChanged(nameof(IsCheckedAllCardConsumeTypeAccess));
    };

    public Employees SelectedEmployees { get; set; }
    [ObservableProperty] private string selectedUser;

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // SelectedEmployees is dereferenced here and below, so it must be assigned before the view
        // loads.
        SelectedUser = $"{SelectedEmployees.EmpID} - {SelectedEmployees.EmpName}";
        var input = new EmployeesAccessDto()
        {
            EmpID = SelectedEmployees.EmpID,
        };
        var res = await httpClient.PostJsonAsync<EmployeesAccessDto, EmployeesAccessDto>(
            "/Api/Employees/GetAccess", input);
        if (!res.Succeeded)
        {
            await ViewModelBaseExtend.ShowError(View, res.Errors, "Error");
            return;
        }

        // Function rows are sorted by group and then by function ID; the building and card lists
        // keep the order the server returned.
        SysFunctionsAccess.AddRangeX(res.Data.SysFunctionsAccess?.OrderBy(s => s.GroupID).ThenBy(s => s.FuncID));
        BuildingAccess.AddRangeX(res.Data.BuildingAccess);
        CardConsumeTypeAccess.AddRangeX(res.Data.CardConsumeTypeAccess);

        // Runs after the lists are filled so each header flag reflects the loaded rows; the
        // handlers ignore sender and e.
        SysFunctionsAccessRowClickHandle.Invoke(sender, e);
        BuildingAccessRowClickHandle.Invoke(sender, e);
        CardConsumeTypeAccessRowClickHandle.Invoke(sender, e);
    }

    [RelayCommand]
    private async Task OkAsync()
    {
        var msgRes = await ViewModelBaseExtend.ShowConfirm(View,  L.Text["是否要保存用户权限?"]);
        if (msgRes != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // The loading indicator is disposed when the method exits, including the early return on a
        // failed request.
        using var loading = this.ShowLoading();
        // Sends every row, checked or not, so the server receives the full state of all three
        // lists.
        var input = new EmployeesAccessDto()
        {
            EmpID = SelectedEmployees.EmpID,
            SysFunctionsAccess = SysFunctionsAccess.ToList(),
            BuildingAccess = BuildingAccess.ToList(),
            CardConsumeTypeAccess = CardConsumeTypeAccess.ToList(),
        };
        var res = await httpClient.PostJsonAsync<EmployeesAccessDto, bool>(
            "/Api/Employees/UpdateAccess", input);
        if (!res.Succeeded)
        {
            await ViewModelBaseExtend.ShowError(View, res.Errors, "Error");
            return;
        }

        // Reached only when the update succeeded; on an error the view stays open with the user's
        // edits intact.
        View.Close();
    }

    partial void OnIsCheckedAllSysFunctionsAccessChanged(bool? oldValue, bool? newValue)
    {
        // The null (mixed) state comes from row clicks and leaves rows untouched; only an explicit
        // true or false is applied to every row.
        if (!newValue.HasValue)
        {
            return;
        }

        foreach (var item in SysFunctionsAccess)
        {
            item.IsChecked = newValue.Value;
        }
    }

    partial void OnIsCheckedAllBuildingAccessChanged(bool? oldValue, bool? newValue)
    {
        if (!newValue.HasValue)
        {
            return;
        }

        foreach (var item in BuildingAccess)
        {
            item.IsChecked = newValue.Value;
        }
    }

    partial void OnIsCheckedAllCardConsumeTypeAccessChanged(bool? oldValue, bool? newValue)
    {
        if (!newValue.HasValue)
        {
            return;
        }

        foreach (var item in CardConsumeTypeAccess)
        {
            item.IsChecked = newValue.Value;
        }
    }
}
