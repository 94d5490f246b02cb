/*
 * Runs a background loop that returns guest cards one after another while the window is open. Each
 * pass reads the card currently on the reader from the shared clientVar and checks its type code.
 * It asks the server for the card's record and refuses cards whose state is 2. It then cancels the
 * card through the reader and posts a ReturnCard record. Hint and HintForeground report each
 * outcome, and most failures wait 250 ms and retry. Closed sets a flag that ends the loop at the
 * start of its next pass. clientVar.IsMakingCard is true while the reader and server work is in
 * progress.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using Serilog;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class BatchReturnGuestCardViewModel(CheckRewriterService checkRewriterService,
    ReaderService readerService,
    HttpClient httpClient,
    Domain.Shared.ClientVar clientVar) : ViewModelBase
{
    [ObservableProperty]
    public partial Domain.Shared.SystemConfig SystemConfig { set; get; } = null!;
    [ObservableProperty]
    public partial string? Hint { set; get; }
    [ObservableProperty]
    public partial string? HintForeground { set; get; } = "Black";
    /// <summary>
    /// Set by Closed and read only at the top of each loop pass, so a return already in progress
    /// finishes before the loop stops.
    /// </summary>
    private bool _killBatchReturnGuestCardTask;
    private Task? _batchReturnGuestCardTask = null;
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        Hint = L.Text["请放宾客卡"];
        // StartNew with an async delegate yields a Task of Task, and awaiting it stores the inner
        // loop task. The ??= starts the loop only when none is recorded, so loading again while it
        // runs does not start a second one.
        _batchReturnGuestCardTask ??= await Task.Factory.StartNew(BatchReturnGuestCardTask);
    }
    public override Task Closed(object sender, EventArgs e)
    {
        _killBatchReturnGuestCardTask = true;
        return base.Closed(sender, e);
    }
    private async Task BatchReturnGuestCardTask()
    {
        try
        {
            while (true)
            {
                if (_killBatchReturnGuestCardTask)
                {
                    // Clearing the field lets a later Loaded start a new loop.
                    _batchReturnGuestCardTask = null;
                    return;
                }
                if (clientVar.CurrCardCode.IsNullOrEmpty())
                {
                    Hint = L.Text["请放宾客卡"];
                    HintForeground = "Red";
                    await Task.Delay(250);
                    continue;
                }
                // Type code 99 shows the empty-card hint, and any other code except 1 shows the
                // non-guest hint. Only type 1 goes on.
                switch (clientVar.CurrCardTypeCode)
                {
                    case 99:
                        Hint = L.Text["当前卡为空卡"];
                        HintForeground = "Red";
                        await Task.Delay(250);
                        continue;
                    case not 1:
                        Hint = L.Text["当前卡为非宾客卡"];
                        HintForeground = "Red";
                        await Task.Delay(250);
                        continue;
                }
                var resultDto = await httpClient.PostAsync<CardInfoDto>($"/Api/CardState/GetCardInfoByCardCode/{clientVar.CurrCardCode}");
                if (!resultDto.Succeeded)
                {
                    Hint = resultDto.Errors;
                    HintForeground = "Red";
                    await Task.Delay(250);
                    continue;
                }
                if (resultDto.Data is not null)
                {
                    if (resultDto.Data.State == 2)
                    {
                        Hint = L.Text["当前卡已被挂失，如果要继续使用，请取消挂失该卡，否则在已挂失该卡的门锁上无法使用"];
                        HintForeground = "Red";
                        await Task.Delay(250);
                        continue;
                    }
                }
                Hint = L.Text["正在回收{0}号房卡...", resultDto.Data?.RoomName ?? clientVar.CurrCardCode];
                HintForeground = "Blue";
                // If preparation returns false, nothing is cancelled and the loop starts its next
                // pass immediately.
                if (await checkRewriterService.PreparedIssue(null, View))
                {
                    clientVar.IsMakingCard = true;
                    var result = await readerService.LS_CancelCard();
                    // Status 0 is treated as failure; the reader message is translated for the
                    // hint.
                    if (result.Status == 0)
                    {
                        clientVar.IsMakingCard = false;
                        Hint = result.Message.TranslateErrorX();
                        HintForeground = "Red";
                        await Task.Delay(250);
                        continue;
                    }
                    // The code sent is the one returned by the reader's cancel call, not
                    // clientVar.CurrCardCode.
                    var makeCardData = new ReturnCardDto
                    {
                        CardCode = result.Data!,
                        CardState = 0,
                        IsCardOperate = true,
                        ChangeValidTime = false,
                        SetUserStateLeaved = true,
                        UpdateUserState = true
                    };
                    var rcDto = await httpClient.PostJsonAsync<ReturnCardDto, int>("/Api/MakeCardRecord/ReturnCard", makeCardData);
                    if (!rcDto.Succeeded)
                    {
                        clientVar.IsMakingCard = false;
                        Hint = rcDto.Errors;
                        HintForeground = "Red";
                        await Task.Delay(250);
                        continue;
                    }
                    else
                    {
                        clientVar.IsMakingCard = false;
                        Hint = L.Text["回收卡片成功"];
                        HintForeground = "Green";
                        await Task.Delay(250);
                        // Marking the card as type 99 makes the next pass show the empty-card hint
                        // instead of returning the same card again, until the value changes.
                        clientVar.CurrCardTypeCode = 99;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception ends the loop for good. Because the task field is not cleared on this
            // path, Loaded will not start a new one.
            Log.Error(ex.Message);
            Hint = ex.Message;
            HintForeground = "Red";
            return;
        }
        finally
        {
            // Runs on every exit path, so the making-card flag is never left set.
            clientVar.IsMakingCard = false;
        }
    }
}
