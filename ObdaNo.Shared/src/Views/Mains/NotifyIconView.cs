/*
 * Builds the tray icon. The constructor stores injected services, binds the view model and sets
 * Instance. InitializeComponent then sets the tooltip (name, version, privilege mode, base
 * address) and the icon, adds five menu items wired to view model commands, and opens the main
 * view on double-click.
 */
using System.Reflection;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Mains;
using Furion.Localization;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using WinWpf.Shared.Services;
using Color = System.Drawing.Color;
using NotifyIconViewBase = WinWpf.Shared.Views.Base.NotifyIconViewBase;

namespace ObdaNo.Shared.Views.Mains;

public class NotifyIconView : NotifyIconViewBase
{
    private readonly HttpClient _httpClient;

    private readonly IconService _iconService;

    public NotifyIconView(
        NotifyIconViewModel notifyIconViewModel
        , IconService iconService
        , HttpClient httpClient
    )
    {
        _iconService = iconService;
        _httpClient = httpClient;

        ViewModel = notifyIconViewModel;
        // The view model holds this view only weakly, so that link does not keep the view alive.
        notifyIconViewModel.WeakReferenceView = new WeakReference<NotifyIconViewBase>(this);

        Instance = this;
    }

    public override void InitializeComponent(WinWpf.Shared.Views.Base.ViewBase mainView)
    {
        base.InitializeComponent(mainView);

        var setupConfig = SetupConfig.Instance;

        var appVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        var temp = $"{setupConfig.CuxSoftWareName}{Environment.NewLine}V{appVersion}{Environment.NewLine}{(
            WindowsHelper.IsAdministrator() ? "Admin mode" : "User mode"
        )}{Environment.NewLine}{_httpClient.BaseAddress?.AbsoluteUri}";
        NotifyIcon.Text = temp;

        NotifyIcon.Icon = _iconService.NotifyIcon;

        var contextMenuStrip = new ContextMenuStrip();

        var openWebHomeMenuStrip = new ToolStripMenuItem
        {
            BackColor = Color.White,
            Command = ViewModel.AS<NotifyIconViewModel>().OpenWebHomeCommand,
            Text = L.Text["打开Web主页"]
        };

        var checkUpdateMenuStrip = new ToolStripMenuItem
        {
            BackColor = Color.White,
            Command = ViewModel.AS<NotifyIconViewModel>().CheckUpdateCommand,
            Text = L.Text["检查更新"]
        };

        var toggleRenderModeMenuStrip = new ToolStripMenuItem
        {
            BackColor = Color.White,
            Command = ViewModel.AS<NotifyIconViewModel>().ToggleRenderModeCommand,
            Text = L.Text["启用硬件渲染"],
            Checked = Ioc.Default.GetRequiredService<RenderModeService>().IsHardwareRender()
        };
        toggleRenderModeMenuStrip.CommandParameter = toggleRenderModeMenuStrip;

        var viewLoggingMenuStrip = new ToolStripMenuItem
        {
            BackColor = Color.White,
            Command = ViewModel.AS<NotifyIconViewModel>().ViewLoggingCommand,
            Text = L.Text["查看日志"]
        };

        var exitApplicationMenuStrip = new ToolStripMenuItem
        {
            BackColor = Color.White,
            Command = ViewModel.AS<NotifyIconViewModel>().ExitApplicationCommand,
            Text = L.Text["退出系统"]
        };

        contextMenuStrip.Items.Add(openWebHomeMenuStrip);
        contextMenuStrip.Items.Add(checkUpdateMenuStrip);
        contextMenuStrip.Items.Add(toggleRenderModeMenuStrip);
        contextMenuStrip.Items.Add(viewLoggingMenuStrip);
        contextMenuStrip.Items.Add(exitApplicationMenuStrip);

        NotifyIcon.DoubleClick += (_, _) => { ViewModel.AS<NotifyIconViewModel>().OpenMainViewCommand.Execute(null); };

        NotifyIcon.ContextMenuStrip = contextMenuStrip;

        NotifyIcon.Visible = true;
    }
}
