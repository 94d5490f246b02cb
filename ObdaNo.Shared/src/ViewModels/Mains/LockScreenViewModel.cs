/*
 * Unlocks a locked screen by posting the entered user id and password to the server's unlock
 * endpoint; the reply decides whether an error is flashed or the lock dialog closes. OkCommand is
 * available only when a user id is present. A successful unlock also turns the tray icon's context
 * menu back on before it closes the hosting dialog.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using MaterialDesignThemes.Wpf;
using System.Net.Http;
using System.Threading.Tasks;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Views.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains;

public partial class LockScreenViewModel : UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly ISnackbarMessageQueue snackbarMessageQueue;

    [ObservableProperty]
    public partial string? UserId { get; set; }

    [ObservableProperty]
    public partial string? UserName { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    public partial string? Password { get; set; }

    [ObservableProperty]
    public partial string? ErrorMsg { get; set; }

    public LockScreenViewModel(HttpClient httpClient, ISnackbarMessageQueue snackbarMessageQueue)
    {
        this.httpClient = httpClient;
        this.snackbarMessageQueue = snackbarMessageQueue;
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private async Task OkAsync()
    {
        var login = new LoginDto
        {
            UserId = UserId,
            Password = Password
        };

        ResultDto<bool> result = await httpClient.PostJsonAsync<LoginDto, bool>("/Api/Employees/UnLockScreen", login);

        if (!result.Succeeded)
        {
            ErrorMsg = result.Errors;
            // The message stays for three seconds and is then cleared. The generated async command
            // does not run concurrently by default, so OK stays disabled during this wait.
            await Task.Delay(3000);
            ErrorMsg = "";
        }
        else
        {
            snackbarMessageQueue.Enqueue(L.Text["屏幕已解锁"]);
            var contextMenuStrip = NotifyIconViewBase.Instance?.AS<Views.Mains.NotifyIconView>().NotifyIcon.ContextMenuStrip;
            if (contextMenuStrip != null)
            {
                contextMenuStrip.Enabled = true;
            }
            // Closes the lock dialog through DialogHost's routed close command, passing Yes as its
            // result.
            DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.Yes, null);
        }
    }

    /// <summary>
    /// Only UserId is tested here.
    /// </summary>
    private bool CanOk() => UserId.IsNotNullOrEmpty();
}
