/*
 * Issues a guest card through the card reader and retries on failure when the user agrees. Each
 * round asks CheckRewriterService.PreparedIssue whether issuing may go ahead, builds the SDK flag
 * value from the five booleans, then calls one of two ReaderService SDK methods. While that call
 * runs, the shared ClientVar.IsMakingCard is true. A status of 0 counts as failure: with a view
 * the user may retry, and without one the method fails at once.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;

namespace ObdaNo.Shared.Services;

/// <summary>
/// 制作房卡
/// </summary>
public class MakeGuestCardService : ITransient
{
    /// <summary>
    /// 检查,可以制卡吗?
    /// </summary>
    private CheckRewriterService _checkRewriterService;
    private ReaderService _readerService;
    private ClientVar _clientVar;
    public MakeGuestCardService(
        CheckRewriterService checkRewriterService,
        ReaderService readerService,
        ClientVar clientVar)
    {
        _checkRewriterService = checkRewriterService;
        _readerService = readerService;
        _clientVar = clientVar;
    }

    /// <summary>
    /// 制卡
    /// </summary>
    /// <param name="canOpenDbLock">优先执行锁开门权限</param>
    /// <param name="chanelMode">优先三磁头判断模式，卡片中的所有区都允许打开该锁</param>
    /// <param name="checkStartTime">回传判断开始时间</param>
    /// <param name="useOnceOnly">一次性授权</param>
    /// <param name="isNewCard">是否新卡片</param> 
    /// <param name="view">页面</param>
    public async Task<Result<string>> MakeGuestCard(
        string lockNo,
        string areaList,
        string floorList,
        DateTime sDateTime,
        DateTime eDateTime,
        bool canOpenDbLock,
        bool chanelMode,
        bool checkStartTime,
        bool useOnceOnly,
        bool isNewCard, WinWpf.Shared.Views.Base.ViewBase? view = null)
    {
        // Only a successful issue, a cancelled check or a declined retry leaves this loop; each
        // retry repeats the check first.
        while (true)
        {
            var checkRewrite = await _checkRewriterService.PreparedIssue(null, view);

            if (!checkRewrite)
            {
                //取消操作,或者读卡失败，就退出
                return Result<string>.Fail("");
            }
            // The flag is set just before the SDK call and cleared in the finally block, so an
            // exception from the reader cannot leave it stuck at true.
            _clientVar.IsMakingCard = true;
            var flags = _readerService.GetMakeCardFlagsValue(
                canOpenDbLock,
                chanelMode,
                checkStartTime,
                useOnceOnly,
                isNewCard);
            Result<string> makeGuestCard;
            try
            {
                // If floorList is null, empty or whitespace, the plain call without floors is
                // used; otherwise the EX1 call with the floor list.
                makeGuestCard = floorList.IsNullOrWhiteSpace()
                    ? await _readerService.LS_MakeGuestCard(lockNo, areaList, sDateTime, eDateTime, flags)
                    : await _readerService.LS_MakeGuestCard_EX1(lockNo, areaList, floorList, sDateTime, eDateTime, flags);
            }
            finally
            {
                _clientVar.IsMakingCard = false;
            }
            if (makeGuestCard.Status == 0)
            {
                // InvokeAsync returns an operation wrapping the dialog's Task, so two awaits are
                // needed to get the DialogResult. Any answer other than Yes ends the loop with the
                // SDK's untranslated message.
                if (view is null || await await view.Dispatcher.InvokeAsync(() =>
                    {
                        return ViewModelBaseExtend.ShowConfirm(view,
                    (makeGuestCard.Message.TranslateErrorX()),
                    L.Text["制卡失败,是否重试?"]);
                    }) != System.Windows.Forms.DialogResult.Yes)
                {
                    return Result<string>.Fail(makeGuestCard.Message);
                }
            }
            else
            {
                // The success value is the card data passed through Left(8).
                return Result<string>.Success(makeGuestCard.Data.Left(8));
            }
        }
    }
}
