/*
 * Drives a form for adding a building. When loaded, it asks the server for the building with the
 * highest code and proposes the next code. The OK command posts the form's values to the create
 * endpoint. After a successful create, it calls the owner's Read callback, proposes the next code
 * again and clears the name and remark so another building can be entered. OK is enabled only
 * while CanOk accepts the code, name and per-floor quantity.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.ViewModels.Base;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Windows;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using WinWpf.Shared.Extensions;
using Z.ExtensionMethods.VB;
using ViewModelBaseExtend = WinWpf.Shared.ViewModels.Base.ViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.RoomSetting.Buildings
{
    public partial class CreateViewModel : ViewModelBase
    {
        private readonly HttpClient httpClient;

        public CreateViewModel(HttpClient httpClient)
        {
            this.httpClient = httpClient;
            // Writes the backing field directly, so the default of 254 is set without raising
            // change notifications; 254 is also the upper bound that CanOk allows.
            this.layQuantity = 254;
        }

        /// <summary>
        /// Set by the owner to refresh its own list after a create; cleared in Dispose so the
        /// owner's delegate is no longer referenced.
        /// </summary>
        public Func<Task>? Read { get; set; }

        /// <summary>
        /// 楼宇编号
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        private string? buildingCode;

        public RoutedEventHandler? BuildingCodeLostFocus => new((sender, e) =>
        {
            // Left-pads to three digits when the box loses focus, so "7" becomes "007", the same
            // form Loaded proposes; a null code stays null.
            BuildingCode = BuildingCode?.PadLeft(3, '0');
        });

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
            // Fetches the building with the highest code so the next free code can be derived from
            // it.
            var dao = await httpClient.PostAsync<Building>("/Api/Building/ReadMax");
            if (!dao.Succeeded)
            {
                await ViewModelBaseExtend.ShowError(View, dao.Errors, "Error");
                return;
            }

            // No building exists yet, so numbering starts at 001.
            if (dao.Data == null)
            {
                BuildingCode = "001";
            }
            else
            {
                // The next code is the maximum plus one, padded; for example "012" becomes 12,
                // then 13, then "013".
                BuildingCode = dao.Data.BuildingCode.ToInt().Add(1).PadLeft(3, '0');
            }
        }

        [RelayCommand(CanExecute = nameof(CanOk))]
        private async Task OkAsync()
        {
            // The loading indicator is disposed when the method returns, on the error path as well
            // as on success.
            using var loading = ViewModelBaseExtend.ShowLoading(this, "Loading");
            // Copies the form's properties onto a new Building that becomes the request body.
            var dao = this.MapTo<Building>();
            var result = await httpClient.PostJsonAsync<Building, int>("/Api/Building/Create", dao);

            if (!result.Succeeded)
            {
                await ViewModelBaseExtend.ShowError(View, result.Errors, "Error");
                return;
            }

            // The returned task is not awaited, so the owner's refresh runs alongside the reload
            // below.
            this.Read?.Invoke();

            // Reuses Loaded to propose the code after the one just created; the sender and event
            // arguments are not read there.
            await Loaded(null, null);

            BuildingName = string.Empty;
            Remark = string.Empty;
        }

        /// <summary>
        /// The code must parse to a number from 1 to 254, so "255" or "000" disables OK, and the
        /// per-floor quantity must lie in the same range; a null quantity fails the pattern.
        /// </summary>
        private bool CanOk()
        {
            return BuildingCode.IsNotNullOrEmpty()
              && BuildingName.IsNotNullOrEmpty()
              && BuildingCode.ToInt() is > 0 and <= 254
              && this.LayQuantity is > 0 and <= 254;
        }

        public override void Dispose()
        {
            Read = null;
            base.Dispose();
        }
    }
}
