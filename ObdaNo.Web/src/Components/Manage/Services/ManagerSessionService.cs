/*
 * Counts open Blazor circuits and in-flight manager operations under one lock, and ends the
 * process once both reach zero after a client has connected and ExitWhenNoClients is on. Closing a
 * circuit or ending an operation schedules a delayed exit. A new circuit or a new operation
 * cancels that exit, and the delayed task rechecks every condition before exiting. RequestShutdown
 * and RestartApplication set a one-way flag that blocks new operations and further scheduling.
 * Callers pair BeginOperation with disposing its lease, and a true TryBeginExclusiveOperation with
 * EndExclusiveOperation.
 */
using ObdaNo.Application.CommonServices.Databases;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
/// 跟踪管理端 SignalR 连接,并可配置以在没有客户端时退出程序
/// </summary>
public sealed class ManagerSessionService(MySqlService mySqlService,IHostApplicationLifetime applicationLifetime):CircuitHandler, IDisposable
{
    #region 字段
    MySqlService mySqlService = mySqlService;
    IHostApplicationLifetime applicationLifetime = applicationLifetime;
    /// <summary>
    /// Guards every field except the semaphore; CancelPendingShutdown and ScheduleShutdownWhenIdle
    /// assume it is already held.
    /// </summary>
    readonly Lock _syncRoot = new();
    readonly HashSet<string> _connections = [];
    /// <summary>
    /// Timer source of the currently scheduled idle exit, or null; StopWhenIdleAsync compares
    /// against it by reference to detect that it was superseded.
    /// </summary>
    CancellationTokenSource? _pendingShutdown;
    /// <summary>
    /// Stays false until the first circuit opens, so the process never exits as idle before any
    /// client has attached.
    /// </summary>
    bool _hasConnected;
    /// <summary>
    /// One-way flag: once set, no new operation, exclusive operation or idle exit is started.
    /// </summary>
    bool _shutdownRequested;
    int _activeOperations;
    readonly SemaphoreSlim _exclusiveOperationLock = new(1,1);
    #endregion


    #region 客户端连接回调
    public override Task OnConnectionUpAsync(Circuit circuit,CancellationToken cancellationToken)
    {
        using (_syncRoot.EnterScope())
        {
            _hasConnected=true;
            
            _connections.Add(circuit.Id);
            // A client is present again, so an idle exit counting down from an earlier close is
            // abandoned.
            CancelPendingShutdown();
        }

        return Task.CompletedTask;
    }

    public override Task OnConnectionDownAsync(Circuit circuit,CancellationToken cancellationToken)
    {
        // Only a closed circuit removes its id, so a drop that may reconnect does not start the
        // idle countdown.
        return Task.CompletedTask;
    }

    public override Task OnCircuitClosedAsync(Circuit circuit,CancellationToken cancellationToken)
    {
        RemoveConnection(circuit.Id);
        return Task.CompletedTask;
    }

    void RemoveConnection(string circuitId)
    {
        using (_syncRoot.EnterScope())
        {
            // An id that was never added or was already removed returns here, so a duplicate close
            // schedules nothing.
            if(!(_connections.Remove(circuitId)))
                return;

            ScheduleShutdownWhenIdle();
        }
    }
    #endregion

    #region 关闭
    /// <summary>
    /// 关闭当前管理端进程
    /// </summary>
    public void RequestShutdown(TimeSpan? delay=null)
    {
        using(_syncRoot.EnterScope())
        {
            // Repeated calls, or a call after RestartApplication or an idle exit, do nothing.
            if(_shutdownRequested)
                return;

            _shutdownRequested=true;
            CancelPendingShutdown();
        }

        _=StopApplicationAsync(delay??TimeSpan.FromMilliseconds(500));
    }

    async Task StopApplicationAsync(TimeSpan delay)
    {
        await Task.Delay(delay);

        //等待其他操作完成
        while(true)
        {
            using(_syncRoot.EnterScope())
            {
                if(_activeOperations==0)
                    break;
            }

            // Polls every 200 ms; operations already counted may finish, while BeginOperation
            // counts no new ones once the flag is set.
            await Task.Delay(200);
        }

        StopApplication();
    }

    void StopApplication()
    {
        SingleAppHelper.Dispose();
        Log.Information("ObdaNo.Web.UI stoped");
        // Terminates the process immediately with the current exit code, so nothing after this
        // runs.
        Environment.Exit(Environment.ExitCode);
    }
    #endregion

    #region 更新
    /// <summary>
    /// 关闭当前管理端再启动一个新的管理端实例
    /// </summary>
    public void RestartApplication()
    {
        using(_syncRoot.EnterScope())
        {
            if(_shutdownRequested)
                return;

            _shutdownRequested=true;
            CancelPendingShutdown();
        }

        NssmHelper.StopService("ObdaNo.Web.Service",out _,mySqlService.MysqlNssm);

        ProcessHelper.KillProcess("eWeb",false);

        SingleAppHelper.Dispose();

        // The new instance is started only after this host has fully stopped.
        applicationLifetime.ApplicationStopped.Register(StartNewManager);
        applicationLifetime.StopApplication();
    }

    static void StartNewManager()
    {
        try
        {
            ProcessHelper.Start(ProcessHelper.GetCurrentProcessFileName());
        }
        catch(Exception ex)
        {
            Log.Error(ex,"重新启动管理端失败");
        }
    }
    #endregion

    #region 方法
    /// <summary>
    /// 尝试开始一项独占的管理端操作
    /// </summary>
    public bool TryBeginExclusiveOperation()
    {
        using(_syncRoot.EnterScope())
        {
            // Wait(0) returns at once; only a true result obliges the caller to call
            // EndExclusiveOperation, since releasing a free semaphore with max count 1 throws.
            return !_shutdownRequested&&_exclusiveOperationLock.Wait(0);
        }
    }
    public void EndExclusiveOperation()
    {
        _exclusiveOperationLock.Release();
    }

    /// <summary>
    /// 登记一项管理端操作。操作未释放时阻止管理端退出,释放后按连接数与操作数判断是否可以退出
    /// </summary>
    public IDisposable BeginOperation()
    {
        using(_syncRoot.EnterScope())
        {
            if(_shutdownRequested)
                return OperationLease.Empty;

            _activeOperations++;
            CancelPendingShutdown();
        }

        return new OperationLease(this);
    }

    void EndOperation()
    {
        using(_syncRoot.EnterScope())
        {
            // Guards against going below zero; if this was the last operation and no circuit is
            // open, the idle exit is scheduled.
            if(_activeOperations>0)
                _activeOperations--;

            ScheduleShutdownWhenIdle();
        }
    }

    void CancelPendingShutdown()
    {
        var pendingShutdown=_pendingShutdown;
        _pendingShutdown=null;

        if(pendingShutdown==null)
            return;

        // Only cancels; the source is disposed in StopWhenIdleAsync's finally block on every path.
        pendingShutdown.Cancel();
    }

    void ScheduleShutdownWhenIdle()
    {
        if(!_hasConnected||_connections.Count!=0
            ||_activeOperations!=0||AppSettingsX.Instance.Manager?.ExitWhenNoClients!=true|| _shutdownRequested)
        {
            return;
        }

        CancelPendingShutdown();

        var shutdown=new CancellationTokenSource();
        _pendingShutdown=shutdown;
        // At least one second: an ExitDelaySeconds of 0 or -5 gives 1 s, and 30 gives 30 s.
        var delay=TimeSpan.FromSeconds(Math.Max(1,AppSettingsX.Instance.Manager.ExitDelaySeconds));

        _=StopWhenIdleAsync(shutdown,delay);
    }

    async Task StopWhenIdleAsync(CancellationTokenSource shutdown,TimeSpan delay)
    {
        try
        {
            await Task.Delay(delay,shutdown.Token);

            using(_syncRoot.EnterScope())
            {
                // Rechecked after the wait: if another schedule replaced this source or a circuit
                // or operation appeared, this stale timer returns without stopping.
                if(!ReferenceEquals(_pendingShutdown,shutdown)||_connections.Count!=0||_activeOperations!=0|| _shutdownRequested)
                    return;

                _pendingShutdown=null;
                // Set under the lock so RequestShutdown and RestartApplication cannot start a
                // second stop.
                _shutdownRequested=true;
            }

            StopApplication();
        }
        catch(OperationCanceledException)
        {
        }
        finally
        {
            shutdown.Dispose();
        }
    }

    public void Dispose()
    {
        using(_syncRoot.EnterScope())
        {
            // Cancels the timer so a pending idle exit cannot fire after disposal.
            CancelPendingShutdown();
        }
    }
    #endregion

    #region 内部类型
    sealed class OperationLease(ManagerSessionService owner):IDisposable
    {
        public static readonly OperationLease Empty=new(null!);

        ManagerSessionService? _owner=owner;

        public void Dispose()
        {
            // Exchange clears the owner atomically, so disposing the same lease twice ends the
            // operation only once.
            Interlocked.Exchange(ref _owner,null)?.EndOperation();
        }
    }
    #endregion
}
