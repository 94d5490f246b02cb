/*
 * Writes a backup card for a room through the reader service, checking the writer first and, when
 * a view is given, asking the user whether to retry after each failed write. The room number,
 * validity window and replace number go straight to LS_MakeBackupCard, and on success the caller
 * gets the first eight characters of the returned data.
 */
using Furion.DependencyInjection;
using Furion.Localization;

using Infrastructure.Shared.Models;

using LockSDK.Service;

using System.Windows.Forms;

using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;

using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.Services;

public class MakeBackupCardService : ITransient, IPrivateDependency
{
    #region  构造函数
    private CheckRewriterService _checkRewriterService;
    private ReaderService _readerService;
    /// <summary>
    /// Its IsMakingCard flag is raised only for the duration of the card write.
    /// </summary>
    private ObdaNo.Domain.Shared.ClientVar _clientVar;

    public MakeBackupCardService(CheckRewriterService checkRewriterService, ReaderService readerService, ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        _checkRewriterService = checkRewriterService;
        _readerService = readerService;
        _clientVar = clientVar;
    }

    #endregion
    /// <summary>
    /// 制作备份卡-并刷新成功信息并返回备份卡信息
    /// </summary>
    /// <param name="roomNo"></param>
    /// <param name="sDateTime"></param>
    /// <param name="eDateTime"></param>
    /// <param name="canOpenDBLock"></param>
    /// <param name="chanelMode"></param>
    /// <param name="replaceNo"></param>
    /// <param name="view"></param>
    /// <returns></returns>
    public async Task<Result<string>> MakeBackupCard(string roomNo, DateTime sDateTime, DateTime eDateTime, bool canOpenDBLock, bool chanelMode, int replaceNo, WinWpf.Shared.Views.Base.ViewBase view = null)
    {
        // Each retry starts again from the writer check, so a retried attempt can still end in the
        // empty-message failure.
        while (true)
        {
            //是否可以制卡
            var ret1 = await _checkRewriterService.PreparedIssue(view: view);
            if (!ret1)
            {
                return Result<string>.Fail("");
            }
            _clientVar.IsMakingCard = true;
            var flags = _readerService.GetMakeCardFlagsValue(canOpenDBLock, chanelMode, false, false, true);

            //制备用卡
            Result<string> makeBackupCard;
            try
            {
                makeBackupCard = await _readerService.LS_MakeBackupCard(roomNo, sDateTime, eDateTime, flags, replaceNo);
            }
            finally
            {
                // Runs even if the write throws, so IsMakingCard is never left set after this
                // call.
                _clientVar.IsMakingCard = false;
            }
            // Status 0 is the failure case; with no view there is no dialog, and the failure
            // returns at once.
            if (makeBackupCard.Status == 0)
            {
                //判断是否错误，是否执行重试
                if (view == null)
                {
                    return Result<string>.Fail(makeBackupCard.Message);
                }
                // InvokeAsync yields the dialog's Task, which the next line awaits again to get
                // the DialogResult; the dialog shows the translated message, while the returned
                // failure keeps the raw one.
                var confirmTask = await view.Dispatcher.InvokeAsync(() => view.ShowConfirm(makeBackupCard.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]));
                var everyTime = await confirmTask;
                if (everyTime == DialogResult.Yes)
                {
                    continue;
                }
                return Result<string>.Fail(makeBackupCard.Message);
            }
            else
            {
                return Result<string>.Success(makeBackupCard.Data.Left(8));
            }
        }
    }
}
