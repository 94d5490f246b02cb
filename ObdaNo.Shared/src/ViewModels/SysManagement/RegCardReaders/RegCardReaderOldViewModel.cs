/*
 * Registers the card reader with a code tied to this machine. On load it asks the reader service
 * for a machine code, which drives a QR image the user can copy. Register saves the entered
 * registration code to the reader, refreshes the remaining days, and records the reader and client
 * serials on the server. A Status of 0 from the reader service marks failure throughout. Each
 * observable property is also broadcast through the recipient messenger when it changes, and the
 * view's Tag, read at load, decides whether a successful registration sets the dialog result.
 */
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using LockSDK.Service;
using System.Net.Http;
using System.Windows;
using System.Windows.Media.Imaging;
using WinWpf.Base.Shared.Helpers;
using WinWpf.Shared.Controls;
namespace ObdaNo.Shared.ViewModels.SysManagement.RegCardReaders;

[ObservableRecipient]
public partial class RegCardReaderOldViewModel : UserControlViewModelBase
{
    readonly ReaderService readerService;
    readonly HttpClient httpClient;
    readonly ClientVar clientVar;
    public RegCardReaderOldViewModel(ReaderService readerService, HttpClient httpClient, ClientVar clientVar)
    {
        this.readerService = readerService;
        this.httpClient = httpClient;
        this.clientVar = clientVar;
        // Because the days line starts collapsed, the first ToggleRegDay call shows it and queries
        // the reader.
        RegDayVisibility = Visibility.Collapsed;
    }
    private string _caller;
    public async override Task Loaded(object sender, EventArgs e)
    {
        _caller = View.Tag?.ToString();

        //获取机器码
        var machineCodeResult = await readerService.LS_GenMachineCode();
        if (machineCodeResult.Status == 0)
        {
            MachineCode = "";
            await View.ShowError(L.Text["获取机器码失败"] + $"({machineCodeResult.Message.TranslateErrorX()})");

            return;
        }

        MachineCode = machineCodeResult.Data;
    }

    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    string machineCode;

    partial void OnMachineCodeChanged(string oldValue, string newValue)
    {
        // A null machine code is encoded as an empty string. The image is rebuilt on every change,
        // using error correction level M and 15 pixels per module.
        var abc = QRCoder.PngByteQRCodeHelper.GetQRCode(newValue ?? "", QRCoder.QRCodeGenerator.ECCLevel.M, 15);
        var qrcode = BitmapImageHelper.GetImage(abc)!;
        MachineCodeQrCode = qrcode;
    }

    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    BitmapImage machineCodeQrCode;
    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    string regCode;
    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    string regDay;
    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    Visibility regDayVisibility;

    [RelayCommand]
    public async Task Register()
    {
        if (clientVar.ReaderConnected != true)
        {
            await View.ShowError(L.Text["发卡器未连接"]);
            return;
        }

        if (RegCode.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["请输入注册码"]);
            return;
        }

        var result = await readerService.LS_SaveRegisterCode(RegCode);
        if (result.Status == 0)
        {
            await View.ShowError(L.Text["注册失败,无效的注册码"] + $"({result.Message.TranslateErrorX()})");
            return;
        }

        // Remaining days are refreshed as soon as the reader accepts the code, before the server
        // save and whatever its outcome.
        await GetRegDay();

        var saveResult = await SaveToDB();
        if (saveResult.Succeeded)
        {
            await View.ShowInfo(L.Text["注册成功"]);
            // Only a caller that opened this view with Tag "CheckRegStatus" gets DialogResult
            // true; other callers just see the success message.
            if (_caller == "CheckRegStatus")
            {
                View.DialogResult = true;
            }
        }
        else
        {
            await View.ShowError(saveResult.Errors);
        }
    }

    private async Task<global::Application.Contracts.Dtos.ResultDto<int>> SaveToDB()
    {
        // The pairing sent to the server is identified by the reader serial from the service and
        // the client's MAC address.
        var readerSnResult = await readerService.LS_GetReaderSn();
        var clientSn = Infrastructure.Shared.Helpers.ComputerUniqueHelper.GetMacAddress();
        var readers = new ObdaNo.Domain.Model.Entities.Readers()
        {
            ReaderSN = readerSnResult.Data!,
            ClientSN = clientSn,
        };
        return await httpClient.PostJsonAsync<ObdaNo.Domain.Model.Entities.Readers, int>("/Api/Readers/Create", readers);
    }

    [RelayCommand]
    public async Task Copy()
    {
        if (MachineCode.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["机器码不能为空"]);
            return;
        }
        if (Infrastructure.Shared.Helpers.ClipboardHelper.SetClipBoardText(MachineCode))
        {
            await View.ShowInfo(L.Text["机器码已复制成功"]);
        }
    }

    [RelayCommand]
    public void CopyMachineCodeQrCode()
    {
        if (MachineCodeQrCode is not null)
        {
            Clipboard.SetImage(MachineCodeQrCode);
        }
    }

    [RelayCommand]
    public async Task ToggleRegDay()
    {
        // Hiding returns without a query; only switching to visible reads the remaining days
        // again.
        if (RegDayVisibility == Visibility.Collapsed)
        {
            RegDayVisibility = Visibility.Visible;
        }
        else
        {
            RegDayVisibility = Visibility.Collapsed;
            return;
        }
        await GetRegDay();
    }

    private async Task GetRegDay()
    {
        var result = await readerService.LS_ChkRegisterInfo();
        if (result.Status == 0)
        {
            RegDay = L.Text["剩余注册天数:"] + result.Message.TranslateErrorX();
            return;
        }

        RegDay = L.Text["剩余注册天数:"] + result.Data.ToString();
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
