/*
 * Loaded asks the reader service for a pair of codes, shows the first to the user as RandomCode
 * and keeps the second privately. Verify compares what the user typed against that kept code, then
 * sets the dialog result to true on a match. Close sets it to false. Verify can only pass after
 * Loaded has succeeded, because until then the kept code is empty.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Shared.ViewModels.Base;

using Furion.Localization;

using Infrastructure.Shared.Models;

using LockSDK.Service;

using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards;

public partial class InputCheckCodeViewModel : ViewModelBase
{

    private ReaderService readerService;

    public InputCheckCodeViewModel(ReaderService readerService)
    {
        this.readerService = readerService;
    }

    private string? _verifyCodeForVerify;

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var called = await readerService.LS_VerifyOperate("6987981329");

        if (called.Status == ResultStatus.Failure)
        {

            // Clearing the kept code makes every later Verify call fail until a new load succeeds.
            RandomCode = "";
            _verifyCodeForVerify = "";
            await View.ShowError(L.Text["获取随机数失败"] + $"({called.Message.TranslateErrorX()})");
            return;
        }

        RandomCode = called.Data.Item1;
        _verifyCodeForVerify = called.Data.Item2;


    }


    [ObservableProperty]
    private string randomCode;

    [ObservableProperty]
    private string verifyCode;


    [RelayCommand]
    public async Task Verify()
    {
        // The match is an exact string comparison. An empty entry or an empty kept code is
        // rejected even when both are empty.
        if (VerifyCode.IsNullOrEmpty() || _verifyCodeForVerify.IsNullOrEmpty() || VerifyCode != _verifyCodeForVerify)
        {
            await View.ShowError(L.Text["验证失败"]);
            return;
        }
        View.DialogResult = true;
    }

    [RelayCommand]
    public void Close()
    {
        View.DialogResult = false;
    }

}
