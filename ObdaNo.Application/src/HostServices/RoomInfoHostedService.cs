/*
 * Polls room info log rows that are not yet processed, broadcasts each to every SignalR client as
 * OnRoomInfoChanged, and then saves it as processed with a fresh UpdateTime. StartAsync hooks the
 * loop onto ApplicationStarted and returns at once, so polling starts only after the host has
 * fully started. StopAsync raises _isStop, which the loop reads once per pass. Passes are skipped
 * during a database backup or restore, and the kind of database error decides how long to wait
 * before retrying.
 */
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.Model.Entities;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Application.HostServices;

/// <summary>
/// 与数据库交互
/// </summary>
public class RoomInfoHostedService : IHostedService
{
    private IServiceProvider _serviceProvider;
    private IHostApplicationLifetime _hostApplicationLifetime;
    private IHubContext<ServerHub> _hubContext;
    /// <summary>
    /// Checked once per pass; after StopAsync sets it, the loop exits when the running pass and its
    /// delay complete.
    /// </summary>
    private bool _isStop;

    public RoomInfoHostedService(IServiceProvider serviceProvider, IHostApplicationLifetime hostApplicationLifetime, IHubContext<ServerHub> hubContext)
    {
        _serviceProvider = serviceProvider;
        _hostApplicationLifetime = hostApplicationLifetime;
        _hubContext = hubContext;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _hostApplicationLifetime.ApplicationStarted.Register(async () =>
        {
            try
            {
                await ExecuteAsync();
            }
            catch (Exception ex)
            {
                Log.Error("RoomInfoHostedService execute error:" + ex?.ToString());
            }
        });

        _isStop = false;
        Log.Information("RoomInfoHostedService is started");
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _isStop = true;
        Log.Information("RoomInfoHostedService is stoped");
        return Task.CompletedTask;
    }

    protected async Task ExecuteAsync()
    {
        // The scope and the log service resolved from it live until the loop ends, so one service
        // instance serves every pass.
        using (var scope = _serviceProvider.CreateScope())
        {
            var roomInfoLogServices = scope.ServiceProvider.GetRequiredService<IRoomInfoLogServices>();

            while (!_isStop)
            {
                try
                {
                    // During a backup or restore nothing is read; the loop sleeps 300 ms and tests
                    // the flags again.
                    if (DatabaseBackupLogServices.IsRunningBackup || DatabaseBackupLogServices.IsRunningRestore)
                    {
                        await Task.Delay(300);
                        continue;
                    }

                    // Only unprocessed rows are read, in Id order. Each
                    // row is broadcast to all clients before it is marked processed, so a failure
                    // in between can send a row again.
                    var roomInfoLogs = await roomInfoLogServices.Query(l => l.IsProcess == false, l => new { l.Id });
                    foreach (var roomInfoLog in roomInfoLogs)
                    {
                        await _hubContext.Clients.All.SendAsync("OnRoomInfoChanged", roomInfoLog);
                        roomInfoLog.IsProcess = true;
                        // The processing time is stamped in local time just before the row is
                        // saved.
                        roomInfoLog.UpdateTime = DateTime.Now;
                        await roomInfoLogServices.Update(roomInfoLog);

                        // When a processed row's Id is a multiple of 1000, every row below it is
                        // deleted: Id 3000 removes Ids 1 to 2999 and keeps 3000.
                        if (roomInfoLog.Id % 1000 == 0)
                        {
                            await roomInfoLogServices.Delete(r => r.Id < roomInfoLog.Id);
                        }
                    }

                    await Task.Delay(300);
                }
                catch (Exception ex)
                {
                    // Stopped server: wait 3 s; too many connections: wait 10 s; neither is
                    // logged. Any other error is logged and the loop retries after 300 ms.
                    if (MySqlService.IsStopped(ex))
                    {
                        await Task.Delay(3000);
                    }
                    else if (MySqlService.IsMoreThanMaxUserConnections(ex))
                    {
                        await Task.Delay(10000);
                    }
                    else
                    {
                        Log.Error("RoomInfoHostedService execute error:" + ex?.ToString());
                        await Task.Delay(300);
                    }
                }
            }
        }
    }
}
