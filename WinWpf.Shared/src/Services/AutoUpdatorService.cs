/*
 * Wraps the static AutoUpdater.NET API to check for and install updates, using URLs from a config
 * loaded through ConfigService. CheckUpdate loads the config, applies fixed updater settings via
 * SetAutoUpdater and starts the check. DownloadUpdateX runs a caller-supplied filter and starts
 * the download; once the file completes, it runs the after-download callback and exits the
 * process. AutoUpdater is static, so its settings and the CheckUpdateCallback subscriptions are
 * shared by every instance.
 */
using AutoUpdaterDotNET;
using Infrastructure.Shared.Configs;
using System.Reflection;

namespace WinWpf.Shared.Services;

public class AutoUpdatorService<T> : ISingleton where T : Config,new()
{
    private ConfigService<T> cl;

    public AutoUpdatorService(ConfigService<T> userConfigService)
    {
        cl = userConfigService;
    }

    /// <summary>
    /// 更新前限制
    /// <para>返回true就允许继续下载</para>
    /// </summary>
    public Func<UpdateInfoEventArgs, bool>? BeforeDownloadUpdateCallback { get; set; }
    /// <summary>
    /// /更新后限制
    /// </summary>
    public Action<UpdateInfoEventArgs>? AfterDownloadUpdateCallback { get; set; }

    /// <summary>
    /// 检查更新事件发布
    /// </summary>
    public event AutoUpdater.CheckForUpdateEventHandler CheckUpdateCallback
    {
        add { AutoUpdater.CheckForUpdateEvent += value; }
        remove { AutoUpdater.CheckForUpdateEvent -= value; }
    }

    public CheckUpdateMode CheckUpdateMode { get; set; }

    /// <summary>
    /// 检查更新
    /// </summary>
    /// <param name="checkUpdateMode"></param>
    /// <returns></returns>
    public async Task CheckUpdate(CheckUpdateMode checkUpdateMode)
    {
        this.CheckUpdateMode = checkUpdateMode;
        var cm = await cl.GetConfigAsync();
        SetAutoUpdater(cm, "AutoUpdater");

        AutoUpdater.Start(cm.GetUpdateUrl(), Assembly.GetEntryAssembly());
    }

    public bool IsDownloading => AutoUpdater.IsDownloading;

    public bool DownloadUpdateX(UpdateInfoEventArgs args)
    {
        //调用用户设置可行性过滤
        try
        {
            // A filter that returns false or throws cancels the update, and the method returns
            // false before anything is downloaded.
            if (BeforeDownloadUpdateCallback != null && !BeforeDownloadUpdateCallback(args))
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
        //更新程序
        try
        {
            // The callback receives whether the file finished downloading; on failure nothing
            // further happens here.
            AutoUpdater.DownloadUpdateX(args, (isDownloadFileCompleted) =>
            {
                if (!isDownloadFileCompleted)
                {
                    return;
                }
                //如果下载成功、则调用用户操作
                try
                {
                    // Exceptions from the after-download callback are swallowed so that the exit
                    // below still happens.
                    AfterDownloadUpdateCallback?.Invoke(args);
                }
                catch (Exception)
                {
                }
                //处理AutoUpdater自动退出问题
                Environment.Exit(0);
            });
        }
        catch (Exception)
        {
            return false;
        }
        // True only means the download started without throwing; completion is reported through
        // the callback above.
        return true;
    }

    public void SetAutoUpdater(T userConfig, string appTitle = "AutoUpdater")
    {
        AutoUpdater.AppTitle = appTitle;
        // if set to true allow user to delay update
        AutoUpdater.LetUserSelectRemindLater = false;
        //by what amount it should remind 
        AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Minutes;
        //how many RemindLaterTimeSpan should pass before automatic update re-check
        AutoUpdater.RemindLaterAt = 1;
        // Feed addresses come from the user config. The settings below make updates mandatory,
        // with no skip or remind-later choice.
        AutoUpdater.SourceAppCastURL = userConfig.GetUpdateUrlList();

        AutoUpdater.ShowSkipButton = false;
        AutoUpdater.Synchronous = false;
        AutoUpdater.ShowRemindLaterButton = false;
        AutoUpdater.Mandatory = true;

        AutoUpdater.ReportErrors = true;
        AutoUpdater.TopMost = true;
        AutoUpdater.RunUpdateAsAdmin = false;
    }
}
