/*
 * Backs a dialog that edits an existing employee identified by Id, which must be set before Loaded
 * runs because it forms the read URL. Loaded copies that record onto the view model and replaces
 * OptPSW with the result of pubFunsDllService.DecStringNew. It then fills Employees with every
 * other employee for the copy-access picker. OkAsync posts the edited fields with Id to the
 * UpdateX endpoint and closes the window only on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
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
    public partial class UpdateViewModel(HttpClient httpClient, PubFunsDllService pubFunsDllService) : ObdaNo.Shared.ViewModels.Base.ViewModelBase
    {
        #region 字段、属性

        public int Id { get; set; }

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
        private bool isLeave;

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
            // If this read fails the method returns before the picker list is loaded, so Employees
            // stays empty on first open.
            var result = await httpClient.PostAsync<Employees>("/Api/Employees/Read" + $"/{this.Id}");
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors!);
                return;
            }
            result.Data.CopyTo(this);
            // A null OptPSW is passed as an empty string, and the shown value becomes the Data of
            // the returned result.
            var tmpResult = await pubFunsDllService.DecStringNew(OptPSW??"");
            OptPSW = tmpResult.Data;
            //3、查询
            var r2 = await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll");

            if (!r2.Succeeded)
            {
                await View.ShowError(r2.Errors!);
                return;
            }

            Employees.Clear();
            foreach (Employees item in r2.Data.ToArray())
            {
                // The employee being edited is left out of the picker, matching IDs without regard
                // to case, so "e01" excludes a record with ID "E01". Remaining names get the same
                // "ID - name" display form as in the create dialog.
                if (!item.EmpID.Equals(this.EmpID,StringComparison.OrdinalIgnoreCase))
                {
                    item.EmpName = item.EmpID + " - " + item.EmpName;
                    this.Employees.Add(item);
                }
            }
        }

        #endregion 页面加载

        #region 方法

        [RelayCommand(CanExecute = nameof(CanOk))]
        private async Task OkAsync()
        {
            using Loading loading = this.ShowLoading();
            // OptPSW is sent as currently displayed, which is the DecStringNew output unless the
            // user changed it. A null selection sends no access source.
            var dto = new UpdateEmployeesDto
            {
                Id = this.Id,
                EmpID = this.EmpID,
                EmpName = this.EmpName,
                OptPSW = this.OptPSW,
                IsLeave = this.IsLeave,
                Remark = this.Remark,
                CopyAccessFromEmpID = SelectedEmployees?.EmpID
            };

            var result = await httpClient.PostJsonAsync<UpdateEmployeesDto, int>("/Api/Employees/UpdateX", dto);
            //3、修改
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
            return EmpID.IsNotNullOrWhiteSpace() && EmpName.IsNotNullOrWhiteSpace() && OptPSW.IsNotNullOrWhiteSpace();
        }

        #endregion 方法
    }
}
