/*
 * Drives a form for editing one building. The owner sets Id, then Loaded fetches that building and
 * copies its values onto this view model. The OK command posts the edited values to the update
 * endpoint. On success the window behind View closes; on failure the errors are shown and the form
 * stays open. OK follows the same code, name and quantity limits as the create form.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using Z.ExtensionMethods.VB;
using ViewModelBaseExtend = WinWpf.Shared.ViewModels.Base.ViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.RoomSetting.Buildings
{
    public partial class UpdateViewModel : ViewModelBase
    {
        private readonly HttpClient httpClient;

        public UpdateViewModel(HttpClient httpClient)
        {
            this.httpClient = httpClient;
            // This default applies only until Loaded copies the stored building's values over it.
            this.layQuantity = 254;
        }

        /// <summary>
        /// Must be set before Loaded runs, because it selects which building is read.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 楼宇编号
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? buildingCode;

        /// <summary>
        /// 楼宇名称
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? buildingName;

        /// <summary>
        /// 每层最大控制器的安装数量
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private short? layQuantity;

        /// <summary>
        /// 控制器数量的显示
        /// </summary>
        [ObservableProperty]
        private Visibility layQuantityVisibility;

        /// <summary>
        /// 备注
        /// </summary>
        [ObservableProperty]
        private string? remark;

        /// <summary>
        /// 替换号码
        /// </summary>
        [ObservableProperty]
        private string? buildingReplaceNo;

        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            using var loading = ViewModelBaseExtend.ShowLoading(View, "Loading");
            // Builds the path from Id; for example, Id 5 gives /Api/Building/Read/5.
            var dao = await httpClient.PostAsync<Building>("/Api/Building/Read" + '/' + Id);
            if (!dao.Succeeded)
            {
                await ViewModelBaseExtend.ShowError(View, dao.Errors, "Error");
                return;
            }
            // Reached only after Succeeded is true; the returned building's values replace the
            // form's current ones.
            dao.Data.CopyTo(this);
        }

        [RelayCommand(CanExecute = nameof(CanOk))]
        private async Task OkAsync()
        {
            // The indicator stays up until the method returns, so it is disposed only after the
            // window has been closed.
            using var loading = ViewModelBaseExtend.ShowLoading(this, "Loading");
            // Maps the edited properties onto a new Building that becomes the request body.
            var dao = this.MapTo<Building>();
            var result = await httpClient.PostJsonAsync<Building, int>("/Api/Building/Update", dao);

            if (!result.Succeeded)
            {
                await ViewModelBaseExtend.ShowError(View, result.Errors, "Error");
                return;
            }

            ((Window)View).Close();
        }

        /// <summary>
        /// Uses the same limits as creation: the code parses to 1 through 254, the name is not
        /// empty, and the quantity is 1 through 254.
        /// </summary>
        private bool CanOk()
        {
            return BuildingCode.IsNotNullOrEmpty()
              && BuildingName.IsNotNullOrEmpty()
              && BuildingCode.ToInt() is > 0 and <= 254
              && this.LayQuantity is > 0 and <= 254;
        }
    }
}
