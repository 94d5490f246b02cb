/*
 * Backs a dialog that creates an employee. Loaded fills Employees from the read-all endpoint so
 * the user can pick one. OkAsync sends the entered fields plus the picked employee's EmpID as
 * CopyAccessFromEmpID, then closes the window on success, or shows the errors and leaves it open.
 * OkCommand is enabled only while CanOk holds, and each change to the three required fields makes
 * it re-check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.Employees;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using System.Net.Http;

namespace ObdaNo.Shared.ViewModels.SysManagement.Employeess
{
    public partial class CreateViewModel(HttpClient httpClient) : ObdaNo.Shared.ViewModels.Base.ViewModelBase
    {
        #region 字段、属性

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? empID;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? empName;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? optPSW;

        [ObservableProperty]
        private string? remark;

        [ObservableProperty]
        private ObservableCollection<Employees> employees = [];

        [ObservableProperty]
        private Employees? selectedEmployees;

        #endregion 字段、属性

        #region  页面加载

        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            var result = await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll");

            //3、查询
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors!);
                return;
            }

            Employees.Clear();
            // Each display name is rewritten in place as ID plus name, e.g. EmpID E01 and EmpName
            // Ann become "E01 - Ann". The list is cleared first so reloading does not duplicate
            // entries, and a failed read returns before the clear, leaving the old list untouched.
            foreach (Employees item in result.Data.ToArray())
            {
                item.EmpName = item.EmpID + " - " + item.EmpName;
                this.Employees.Add(item);
            }
        }

        #endregion 页面加载

        #region 方法

        [RelayCommand(CanExecute = nameof(CanOk))]
        private async Task OkAsync()
        {
            using Loading loading = this.ShowLoading();
            // With no selection CopyAccessFromEmpID is null; the picked item's EmpID is sent, not
            // its rewritten display name.
            var dto = new CreateEmployeesDto
            {
                EmpID = EmpID,
                EmpName = EmpName,
                OptPSW = OptPSW,
                Remark = Remark,
                CopyAccessFromEmpID = SelectedEmployees?.EmpID
            };
            var result = await httpClient.PostJsonAsync<CreateEmployeesDto, int>("/Api/Employees/Create", dto);

            //3、创建
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors!);
                return;
            }

            //关闭窗口
            ((Window)View).Close();
        }

        private bool CanOk()
        {
            // Remark and the access source are optional; only ID, name and OptPSW must contain
            // non-whitespace text.
            return EmpID.IsNotNullOrWhiteSpace() && EmpName.IsNotNullOrWhiteSpace() && OptPSW.IsNotNullOrWhiteSpace();
        }

        #endregion 方法
    }
}
