/*
 * Polls card state log rows that are not yet processed, pushes each one to every SignalR client as
 * OnDbCardInfoChanged, and then marks it processed. StartAsync only registers the polling loop on
 * ApplicationStarted and returns at once, so the loop begins after the host has fully started.
 * StopAsync sets _isStop, which the loop checks once per pass. Each pass is skipped while a
 * database backup or restore flag is raised, and database errors lengthen the wait before the next
 * pass.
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
public class CardStateHostedService : IHostedService
{
    private IServiceProvider _serviceProvider;
    private IHostApplicationLifetime _hostApplicationLifetime;
    private IHubContext<ServerHub> _hubContext;
    /// <summary>
    /// Read at the top of each pass, so after StopAsync sets it the loop ends only once the current
    /// pass and its delay finish.
    /// </summary>
    private bool _isStop;

    public CardStateHostedService(IServiceProvider serviceProvider, IHostApplicationLifetime hostApplicationLifetime, IHubContext<ServerHub> hubContext)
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
                Log.Error("CardStateHostedService execute error:" + ex?.ToString());
            }
        });

        _isStop = false;
        Log.Information("CardStateHostedService is started");
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _isStop = true;
        Log.Information("CardStateHostedService is stoped");
        return Task.CompletedTask;
    }

    protected async Task ExecuteAsync()
    {
        // One scope is held for the loop's whole life, so the log service resolved from it is
        // reused on every pass and disposed only when the loop ends.
        using (var scope = _serviceProvider.CreateScope())
        {
            var cardStateLogServices = scope.ServiceProvider.GetRequiredService<ICardStateLogServices>();

            while (!_isStop)
            {
                try
                {
                    // While a backup or restore runs, no query is made; the loop waits 300 ms and
                    // checks again.
                    if (DatabaseBackupLogServices.IsRunningBackup || DatabaseBackupLogServices.IsRunningRestore)
                    {
                        await Task.Delay(300);
                        continue;
                    }

                    // Only unprocessed rows are read, in Id order. Each
                    // row is sent to every client before it is marked processed, so a failure in
                    // between can send a row again.
                    var CardStateLogs = await cardStateLogServices.Query(l => l.IsProcess == false, l => new { l.Id });
                    foreach (var cardStateLog in CardStateLogs)
                    {
                        await _hubContext.Clients.All.SendAsync("OnDbCardInfoChanged", cardStateLog);

                        cardStateLog.IsProcess = true;
                        await cardStateLogServices.Update(cardStateLog);
                        // Every thousandth Id prunes older rows: processing Id 2000 deletes all
                        // rows with Id below 2000 and keeps row 2000 itself.
                        if (cardStateLog.Id % 1000 == 0)
                        {
                            await cardStateLogServices.Delete(r => r.Id < cardStateLog.Id);
                        }
                    }

                    await Task.Delay(300);
                }
                catch (Exception ex)
                {
                    // A stopped server waits 3 s and a too-many-connections error waits 10 s, both
                    // without logging; any other error is logged and retried after 300 ms.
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
                        Log.Error("CardStateHostedService execute error:" + ex?.ToString());
                        await Task.Delay(300);
                    }
                }
            }
        }
    }
}
