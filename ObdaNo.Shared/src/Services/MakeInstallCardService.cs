/*
 * Issues an install card through the card reader and retries on failure when the user agrees. Each
 * round asks CheckRewriterService.PreparedIssue whether issuing may go ahead and builds setting
 * flags in which only chanelMode varies. It then calls the SDK, with ClientVar.IsMakingCard true
 * for the length of the call. A status of 0 counts as failure: without a view the translated error
 * is returned, and with one the user is asked whether to retry.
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
/// 制作安装卡
/// </summary>
public class MakeInstallCardService : ITransient
{
    /// <summary>
    /// 检查,可以制卡吗?
    /// </summary>
    private CheckRewriterService _checkRewriterService;
    private ReaderService _readerService;
    private ClientVar _clientVar;
    public MakeInstallCardService(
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
    /// <param name="chanelMode">优先三磁头判断模式，卡片中的所有区都允许打开该锁</param>
    /// <param name="view">页面</param>
    public async Task<Result<string>> MakeCard(
        int iBuilding,
        int iLayer,
        string roomNo,
        int area1,
        int iLockType,
        bool chanelMode,
        WinWpf.Shared.Views.Base.ViewBase? view = null)
    {
        while (true)
        {
            var checkRewrite = await _checkRewriterService.PreparedIssue(null, view);

            if (!checkRewrite)
            {
                //取消操作,或者读卡失败，就退出
                return Result<string>.Fail("");
            }
            // Only chanelMode is taken from the caller; the other four flag inputs are always
            // false here.
            var flags = _readerService.GetSettiingFlagsValue(
                false,
                chanelMode,
                false,
                false,
                false);
            // This is cleared in the finally block, so a failing SDK call still resets the shared
            // state.
            _clientVar.IsMakingCard = true;
            Result<string> makeInstallCard;
            try
            {
                // Note the argument order: iLockType comes before area1, unlike the order of
                // MakeCard's own parameters.
                makeInstallCard = await _readerService.LS_MakeInstallCard(
                    iBuilding,
                    iLayer,
                    roomNo,
                    iLockType,
                    area1,
                    0, //固定为0
                    flags,
                    0);//锁序号 固定为0
            }
            finally
            {
                _clientVar.IsMakingCard = false;
            }
            if (makeInstallCard.Status == 0)
            {
                // With no view there is no prompt, so the translated error is returned straight
                // away.
                if (view == null)
                {
                    return Result<string>.Fail(makeInstallCard.Message.TranslateErrorX());
                }
                if (await await view.Dispatcher.InvokeAsync(() =>
                    {
                        return ViewModelBaseExtend.ShowConfirm(view,
                    (makeInstallCard.Message.TranslateErrorX()),
                    L.Text["制卡失败,是否重试?"]);
                    }) != System.Windows.Forms.DialogResult.Yes)
                {
                    // The error text was already shown in the dialog, so declining a retry returns
                    // an empty message.
                    return Result<string>.Fail("");
                }
            }
            else
            {
                return Result<string>.Success(makeInstallCard.Data.Left(8));
            }
        }
    }
}
