/*
 * Drives a dialog that changes an employee's password through the web server, and can also ask the
 * server for a password hint. Loaded reads the user config and pre-fills the old password from it.
 * OkAsync checks the server address and posts the user id with the old, new and confirm passwords.
 * On success it stores the new password only when saving passwords is enabled, saves the config
 * and closes the view. TipOldEncryptedPassword posts just the user id and shows the server's
 * message. Both commands assume Loaded has already set UserConfig.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Logins
{
    public partial class ChangePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// Loaded reads this service and OkAsync writes the changed config back through it.
        /// </summary>
        private readonly UserConfigService _userConfigService;
        private readonly System.Net.Http.HttpClient _httpClient;

        public ChangePasswordViewModel(UserConfigService userConfigService, System.Net.Http.HttpClient httpClient)
        {
            _userConfigService = userConfigService;
            _httpClient = httpClient;
        }

        public override async System.Threading.Tasks.Task Loaded(object sender, RoutedEventArgs e)
        {
            UserConfig = await _userConfigService.GetConfigAsync();
            // Pre-fills the old password with whatever the stored config holds, so a user who
            // saved their password need not retype it.
            Password = UserConfig.Password;
        }

        [ObservableProperty]
        public partial UserConfig UserConfig { get; set; }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        [NotifyCanExecuteChangedFor(nameof(TipOldEncryptedPasswordCommand))]
        public partial string UserId { get; set; }

        [ObservableProperty]
        public partial bool UserIdIsReadOnly { get; set; }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        public partial string? Password { get; set; }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        public partial string? NewPassword { get; set; }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OkCommand))]
        public partial string? ConfirmNewPassword { get; set; }

        /// <summary>
        /// Only a non-empty UserId is required. New and confirm passwords may be empty, but any
        /// text in them must pass IsAlphaNumeric. Matching new against confirm is left to the
        /// server.
        /// </summary>
        private bool CanOk()
        {
            return !UserId.IsNullOrEmpty()
                && (NewPassword.IsNullOrEmpty() || NewPassword.IsAlphaNumeric())
                && (ConfirmNewPassword.IsNullOrEmpty() || ConfirmNewPassword.IsAlphaNumeric());
        }
        [RelayCommand(CanExecute = (nameof(CanOk)))]
        private async System.Threading.Tasks.Task OkAsync()
        {
            //未设置Web服务器地址,或者Web服务器地址是无效的
            if (!UrlHelper.IsVaildUrl(UserConfig.ServerBaseAddress))
            {
                await View.ShowError(L.Text["未设置Web服务器地址,或者Web服务器地址是无效的"], "Error");
                return;
            }

            //正在修改密码...
            using var loading = this.ShowLoading(L.Text["正在修改密码..."]);

            // The URL is the configured base address plus the API path. The using-scoped loading
            // indicator stays up until the method returns, including on the error return below.
            var result = await _httpClient.RemoveAddHeader("UserId", UserId)
                .PostJsonAsync<ChangePasswordDto>($"{UserConfig.ServerBaseAddress}/Api/Employees/ChangePassword", new ChangePasswordDto()
                {
                    UserId = UserId,
                    Password = Password,
                    NewPassword = NewPassword,
                    ConfirmNewPassword = ConfirmNewPassword
                });
            // On failure the config is left untouched and the dialog stays open, so the user can
            // correct the input and retry.
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            // When IsSavePassword is off, the stored password is cleared rather than left holding
            // the old value, which no longer matches the server.
            UserConfig.Password = UserConfig.IsSavePassword ? NewPassword : null;

            // Saving happens before the message and Close, so the stored config already reflects
            // the change when the dialog goes away.
            await _userConfigService.SaveConfigAsync(UserConfig);
            await this.ShowInfo(result.Message, "Information");
            View.Close();
        }

        /// <summary>
        /// Needs only UserId, because the hint request sends no passwords.
        /// </summary>
        private bool CanTipOldEncryptedPassword()
        {
            return !UserId.IsNullOrEmpty();
        }

        [RelayCommand(CanExecute = (nameof(CanTipOldEncryptedPassword)))]
        private async System.Threading.Tasks.Task TipOldEncryptedPassword()
        {
            //未设置Web服务器地址,或者Web服务器地址是无效的
            if (!UrlHelper.IsVaildUrl(UserConfig.ServerBaseAddress))
            {
                await View.ShowError(L.Text["未设置Web服务器地址,或者Web服务器地址是无效的"], "Error");
                return;
            }

            //正在获取密码提示...
            using var loading = this.ShowLoading(L.Text["正在获取密码提示..."]);

            // Only UserId is set in the DTO; the password fields are left null.
            var result = await _httpClient.RemoveAddHeader("UserId", UserId)
                .PostJsonAsync<ChangePasswordDto>($"{UserConfig.ServerBaseAddress}/Api/Employees/GetPassword", new ChangePasswordDto()
                {
                    UserId = UserId,
                });
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            // The server's message is shown as-is and nothing is stored locally.
            await this.ShowInfo(result.Message, "Information");
        }
    }
}
