/*
 * Collects a new paper type's code, name and remark from the form and posts them to the create
 * endpoint, closing the window once the server reports success. Changes to the code or name
 * re-query CanOk, so OkCommand stays disabled until both hold non-whitespace text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using Infrastructure.Shared.Helpers;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.SysManagement.PaperTypes
{
    public partial class CreateViewModel(HttpClient httpClient) : ObdaNo.Shared.ViewModels.Base.ViewModelBase
    {
        #region 字段、属性

        public int Id { get; set; }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? typeCode;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? typeName;

        [ObservableProperty]
        private string? remark;

        #endregion 字段、属性

        #region 方法

        [RelayCommand(CanExecute = nameof(CanOk))]
        private async Task OkAsync()
        {
            using Loading loading = this.ShowLoading();
            var dto = this.MapTo<PaperType>();

            // The server answers with an int result, but only Succeeded and Errors are read here.
            // On failure the errors are shown and the window stays open so the entry can be
            // corrected.
            var result = await httpClient.PostJsonAsync<PaperType, int>("/Api/PaperType/Create",dto);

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
            return TypeCode.IsNotNullOrWhiteSpace() && TypeName.IsNotNullOrWhiteSpace();
        }

        #endregion 方法
    }
}
