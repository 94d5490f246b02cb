/*
 * Connects to the card reader when the page loads, then hosts one of two registration views inside
 * this view, chosen by the connected reader's info. If the reader is not connected or reports no
 * info, a not-connected page and an error are shown instead.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.SysManagement.RegCardReaders;
using Furion.Localization;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public class RegCardReaderViewModel : UserControlViewModelBase
{
    private readonly CheckRewriterService _checkRewriterService;
    private readonly ClientVar _clientVar;

    private RegCardReaderOldView _regCardReaderOldView;
    private RegCardReaderNewView _regCardReaderNewView;

    public RegCardReaderViewModel(CheckRewriterService checkRewriterService, ClientVar clientVar)
    {
        _checkRewriterService = checkRewriterService;
        _clientVar = clientVar;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        await _checkRewriterService.ConnetReader();

        // A null ReaderConnected counts as not connected; ReaderInfo is checked too because its
        // Value is read below.
        if (!_clientVar.ReaderConnected.GetValueOrDefault() || _clientVar.ReaderInfo == null)
        {
            View.ShowReaderNotConnectPage();
            await View.ShowError(L.Text["发卡机未连接"]);
            return;
        }

        if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
        {
            // Each view is resolved once and cached in its field, so later loads reuse the same
            // instance, while the host's Tag is copied on every load.
            _regCardReaderNewView ??= Ioc.Default.GetRequiredService<RegCardReaderNewView>();
            _regCardReaderNewView.Tag = View.Tag;
            View.Content = _regCardReaderNewView;
        }
        else
        {
            _regCardReaderOldView ??= Ioc.Default.GetRequiredService<RegCardReaderOldView>();
            _regCardReaderOldView.Tag = View.Tag;
            View.Content = _regCardReaderOldView;
        }
    }
}
