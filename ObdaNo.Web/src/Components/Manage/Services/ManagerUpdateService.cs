/*
 * Runs an update check for the manager as one counted, exclusive operation and turns the
 * callback-driven updater into an awaitable result. CheckUpdateAsync takes an operation lease and
 * the exclusive slot. StartCheckAsync stores a pending completion source and starts a silent
 * check. CheckUpdateCallback later completes it with an error, an up-to-date message, or a
 * download followed by stopping the service and the host. Complete hands the result to the waiting
 * caller at most once.
 */
using Application;
using AutoUpdaterDotNET;
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Web.Components.Manage.Models;
using ObdaNo.Web.Components.Manage.Shared;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
/// 管理端检查更新的业务服务
/// </summary>
public sealed class ManagerUpdateService(AutoUpdatorServices autoUpdatorServices,MySqlService mySqlService,ManagerSessionService sessionService,IHostApplicationLifetime applicationLifetime)
{
    #region 字段
    AutoUpdatorServices autoUpdatorServices=autoUpdatorServices;
    MySqlService mySqlService=mySqlService;
    ManagerSessionService sessionService=sessionService;
    IHostApplicationLifetime applicationLifetime=applicationLifetime;

    readonly Lock _syncRoot=new();
    /// <summary>
    /// Non-null while a check is running; Complete clears it together with the progress callback.
    /// </summary>
    TaskCompletionSource<ManagerOperationResult>? _pendingCheck;
    IProgress<string>? _progress;
    #endregion

    #region 方法
    /// <summary>
    /// 异步检查是否有可用的新版本
    /// </summary>
    /// <param name="progress">进度回调</param>
    /// <returns>操作结果</returns>
    public async Task<ManagerOperationResult> CheckUpdateAsync(IProgress<string>? progress=null)
    {
        // Disposed only when the method returns after the awaited check, so no idle exit fires
        // while the check runs.
        using var operation=sessionService.BeginOperation();

        // Fails fast instead of waiting when another exclusive operation runs or shutdown was
        // requested.
        if(!sessionService.TryBeginExclusiveOperation())
            return ManagerOperationResult.Failure(L.Text["当前正在执行其他操作，请稍后再试"]);

        try
        {
            return await StartCheckAsync(progress);
        }
        finally
        {
            sessionService.EndExclusiveOperation();
        }
    }

    Task<ManagerOperationResult> StartCheckAsync(IProgress<string>? progress)
    {
        TaskCompletionSource<ManagerOperationResult> taskCompletionSource;

        using(_syncRoot.EnterScope())
        {
            if(_pendingCheck!=null)
                return Task.FromResult(ManagerOperationResult.Failure(L.Text["当前正在执行其他操作，请稍后再试"]));

            // Continuations run asynchronously, so the awaiting caller does not resume inline
            // inside Complete or the updater callback.
            taskCompletionSource=new TaskCompletionSource<ManagerOperationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingCheck=taskCompletionSource;
            _progress=progress;
        }

        try
        {
            // Assigned only when no callback is set yet, so repeated checks do not attach it
            // again.
            autoUpdatorServices.CheckUpdateCallback??=CheckUpdateCallback;
            autoUpdatorServices.CheckUpdate( CheckUpdateMode.Silent, false);
        }
        catch(Exception ex)
        {
            Log.Error(ex,"检查更新失败");
            // A synchronous failure completes the task here, so the caller is not left waiting for
            // a callback that may never come.
            Complete(ManagerOperationResult.Failure(ex.Message));
        }

        return taskCompletionSource.Task;
    }

    async void CheckUpdateCallback(UpdateInfoEventArgs args)
    {
        // An async void method has no awaiting caller, so every exception is caught below and
        // turned into a failure result.
        try
        {
            if(args.Error.IsNotNull())
            {
                Complete(ManagerOperationResult.Failure(args.Error.Message));
                return;
            }

            if(!args.IsUpdateAvailable)
            {
                Complete(ManagerOperationResult.Success(L.Text["当前已是最新版本"]));
                return;
            }

            _progress?.Report(L.Text["发现新版本,正在下载更新包..."]);

            args.ServiceName="ObdaNo.Web.Service";
            args.IsStartServiceUI=true;

            if(!await autoUpdatorServices.DownloadUpdate(args))
            {
                Complete(ManagerOperationResult.Failure(L.Text["检查更新失败"]));
                return;
            }

            // Reached only after a successful download: the service is stopped, the caller gets
            // success, and then the host is stopped.
            NssmHelper.StopService("ObdaNo.Web.Service",out _,mySqlService.MysqlNssm);
            Complete(ManagerOperationResult.Success(L.Text["操作成功"]));
            applicationLifetime.StopApplication();
        }
        catch(Exception ex)
        {
            Log.Error(ex,"下载更新失败");
            Complete(ManagerOperationResult.Failure(ex.Message));
        }
    }

    void Complete(ManagerOperationResult result)
    {
        TaskCompletionSource<ManagerOperationResult>? pendingCheck;

        using(_syncRoot.EnterScope())
        {
            pendingCheck=_pendingCheck;
            _pendingCheck=null;
            _progress=null;
        }

        // Set outside the lock; when no check is pending, as with a second callback, nothing
        // happens.
        pendingCheck?.TrySetResult(result);
    }
    #endregion
}
