/*
 * Wraps the static AutoUpdater class so the application can check for, download and install
 * updates using its stored configuration. CheckUpdate records the mode, loads the config, applies
 * fixed settings through SetAutoUpdater and then starts the check against the config's update URL.
 * The result of the check arrives through the handler set on CheckUpdateCallback. DownloadUpdate
 * runs the optional before- and after-download hooks around the library's own download. Because
 * AutoUpdater is static, its settings and the subscribed handler are shared by the whole process.
 */
using AutoUpdaterDotNET;
using Furion.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using static AutoUpdaterDotNET.AutoUpdater;

namespace Application;

/// <summary>
/// 自动更新（软件/程序）服务<br/>描述：基于 https://github.com/ravibpatel/AutoUpdater.NET 实现<br/>
/// </summary>
public class AutoUpdatorServices : ISingleton, IPrivateDependency
{
    private readonly ApplicationConfigService applicationConfigService;
    public AutoUpdatorServices(ApplicationConfigService applicationConfigService)
    {
        this.applicationConfigService = applicationConfigService;
    }
    /// <summary>
    /// 下载之前回调 如需中断下载 返回false
    /// </summary>
    public Func<UpdateInfoEventArgs, bool> BeforeDownloadUpdateCallback { get; set; }

    /// <summary>
    /// 下载之后回调
    /// </summary>
    public Action<UpdateInfoEventArgs> AfterDownloadUpdateCallback { get; set; }

    private CheckForUpdateEventHandler _checkUpdateCallback;

    /// <summary>
    /// 检查更新之后回调,有新版本时args.IsUpdateAvailable==true
    /// </summary>
    public CheckForUpdateEventHandler CheckUpdateCallback
    {
        get => _checkUpdateCallback;
        set
        {
            // Only the first non-null assignment subscribes to the static CheckForUpdateEvent.
            // Later sets are ignored, so the handler is never attached twice and cannot be
            // replaced.
            if (_checkUpdateCallback != null) 
                return;
            _checkUpdateCallback = value;
            AutoUpdater.CheckForUpdateEvent += value;
        }
    }
     /// <summary>
    /// 检查更新方式
    /// </summary>
    public CheckUpdateMode CheckUpdateMode { get; set; }


    /// <summary>
    /// 检查更新
    /// </summary>
    /// <param name="checkUpdateMode"></param>
    /// <param name="synchronous"></param>
    public void CheckUpdate( CheckUpdateMode checkUpdateMode,bool synchronous = true)
    {
        CheckUpdateMode = checkUpdateMode;
        //IPrivateDependency 服务注册不能尝试构造
        var config = applicationConfigService.GetConfig();

        // The options are set before Start so that the check runs with them.
        SetAutoUpdater(config, "AutoUpdater", synchronous);
        AutoUpdater.Start(config.GetUpdateUrl(), Assembly.GetEntryAssembly());
    }



    /// <summary>
    /// 开始自动下载并安装最新的版本
    /// 
    /// </summary>
    /// <param name="args"></param>
    public async Task<bool> DownloadUpdate(UpdateInfoEventArgs args)
    {
        try
        {
            // If the hook returns false or throws, the download is cancelled and the method
            // returns false. With no hook set, the download proceeds.
            if (BeforeDownloadUpdateCallback != null && !BeforeDownloadUpdateCallback(args))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            return false;
        }

        if (!await AutoUpdater.DownloadUpdate(args))
        {
            return false;
        }
        try
        {
            // An exception from the after-download hook turns an already finished download into a
            // false result.
            AfterDownloadUpdateCallback?.Invoke(args);
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// AutoUpdater.NET更新
    /// </summary>
    /// <param name="applicationConfig">应用配置</param>
    /// <param name="appTitle">弹窗显示标题</param>
    /// <param name="synchronous">是否是同步检测更新，为false时后台异步检测更新</param>
    public void SetAutoUpdater(ApplicationConfig applicationConfig, string appTitle = "AutoUpdater", bool synchronous = true)
    {
        AutoUpdater.AppTitle = appTitle;
        // These flags make the update mandatory with no skip or remind-later buttons, keep the
        // dialog on top and run the installer with administrator rights.
        AutoUpdater.Mandatory = true;
        AutoUpdater.ReportErrors = true;
        AutoUpdater.LetUserSelectRemindLater = false;
        AutoUpdater.TopMost = true;
        AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Minutes;
        AutoUpdater.RemindLaterAt = 1;
        AutoUpdater.SourceAppCastURL = applicationConfig.GetUpdateUrlList();
        AutoUpdater.ShowRemindLaterButton = false;
        AutoUpdater.ShowSkipButton = false;
        AutoUpdater.Synchronous = synchronous;
        AutoUpdater.RunUpdateAsAdmin = true;
    }
}
