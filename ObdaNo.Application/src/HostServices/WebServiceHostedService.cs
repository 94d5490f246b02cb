/*
 * Runs the web service's start-up as a hosted service. On Windows it first brings up MySQL, the
 * daemon and the firewall rule via CoreService. It then waits for the database, runs
 * DbServices.UpdateDb, initialises the system config, registers the scheduled jobs and scans the
 * wwwroot scripts. DbServices and ISystemConfigServices are resolved from a new scope each time.
 * Failures while waiting for the database end the process, but failures in UpdateDb and
 * InitSystemConfig are only logged, so start-up carries on.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Furion.Schedule;
using Furion.TimeCrontab;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace ObdaNo.Application.HostServices
{
    public class WebServiceHostedService : IHostedService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ObdaNo.Application.CommonServices.CoreService _coreService;
        private readonly ObdaNo.Domain.Shared.SystemConfig _systemConfig;
        private readonly ISchedulerFactory _schedulerFactory;

        public WebServiceHostedService(IServiceProvider serviceProvider, ObdaNo.Application.CommonServices.CoreService coreService, ObdaNo.Domain.Shared.SystemConfig systemConfig, ISchedulerFactory schedulerFactory)
        {
            _serviceProvider = serviceProvider;
            _coreService = coreService;
            _systemConfig = systemConfig;
            _schedulerFactory = schedulerFactory;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            Log.Information("****************************Starting ObdaNo.Web.Service****************************");
            // The MySQL/NSSM/Daemon services and the firewall exist only on a Windows host; elsewhere
            // the database is already up and the start goes straight to waiting for it.
            if (OperatingSystem.IsWindows())
            {
                _coreService.Init();
                _coreService.OpenServicesFirewallPort();
                _coreService.StartDaemonService();
                _coreService.StartMySqlService();
            }
            await WaitMySqlServicesRunning();
            await UpdateDb();
            await InitSystemConfig();
            StartJobs();
            ProcessJs();
            Log.Information("WebServiceHostedService is started");
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            Log.Information("WebServiceHostedService is stoped");
            return Task.CompletedTask;
        }
        /// <summary>
        /// On Windows it polls MySqlServiceIsRunning every 3 s for up to 100 tries (about 300 s),
        /// then polls CheckDbIsOnline every 3 s for up to 50 tries (about 150 s). Running out of
        /// tries exits with -1, and any exception exits with -2. On other systems the first loop is
        /// skipped.
        /// </summary>
        public async Task WaitMySqlServicesRunning()
        {
            try
            {
                var waitTimes = 100;
                while (OperatingSystem.IsWindows() && !_coreService.MySqlServiceIsRunning)
                {
                    await Task.Delay(3000);
                    if (--waitTimes == 0)
                    {
                        Log.Information("等待MySQL数据库服务启动失败,即将终止进程");
                        Environment.Exit(-1);
                        break;
                    }
                }
                // DbServices comes from a new scope that is disposed when the method ends.
                using var scope = _serviceProvider.CreateScope();
                var dbUpdateServices = scope.ServiceProvider.GetRequiredService<ObdaNo.Application.CommonServices.Databases.DbServices>();
                waitTimes = 50;
                while (!await dbUpdateServices.CheckDbIsOnline())
                {
                    await Task.Delay(3000);
                    if (--waitTimes == 0)
                    {
                        Log.Information("访问数据库失败,即将终止进程");
                        Environment.Exit(-1);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                Environment.Exit(-2);
            }
        }
        /// <summary>
        /// Exceptions are logged and start-up continues to InitSystemConfig.
        /// </summary>
        public async Task UpdateDb()
        {
            try
            {
                using var scope = _serviceProvider.CreateScope();
                var dbUpdateServices = scope.ServiceProvider.GetRequiredService<ObdaNo.Application.CommonServices.Databases.DbServices>();
                await dbUpdateServices.UpdateDb();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        public async Task InitSystemConfig()
        {
            try
            {
                using var scope = _serviceProvider.CreateScope();
                var systemConfigServices = scope.ServiceProvider.GetRequiredService<ObdaNo.Application.Contracts.ISystemConfigServices>();
                await systemConfigServices.InitSystemConfig();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Registers six jobs, and it runs after InitSystemConfig. DB_AutoBackupTime must have a
        /// value here, since .Value is read without a check. The backup job runs daily at that
        /// time: 02:30:15 gives the seconds-format cron "15 30 2 * * ?". The three AutoSwich jobs
        /// run every 3 s, UploadLogJob every 60 s and CheckUpdateJob every 10 s.
        /// </summary>
        public void StartJobs()
        {
            var time = _systemConfig.DB_AutoBackupTime!.Value;
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.BackupDatabaseJob>("BackupDatabaseJob",
                TriggerBuilder.Cron($"{time.Second} {time.Minute} {time.Hour} * * ?", CronStringFormat.WithSeconds).SetTriggerId("BackupDatabaseJob.Trigger.1")
            );
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.AutoSwichCheckInJob>("AutoSwichCheckInJob",
                TriggerBuilder.Period(3000).SetTriggerId("AutoSwichCheckInJob.Trigger.1")
            );
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.AutoSwichVacantCleanJob>("AutoSwichVacantCleanJob",
                TriggerBuilder.Period(3000).SetTriggerId("AutoSwichVacantCleanJob.Trigger.1")
            );
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.AutoSwichCheckOutJob>("AutoSwichCheckOutJob",
                TriggerBuilder.Period(3000).SetTriggerId("AutoSwichCheckOutJob.Trigger.1")
            );
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.UploadLogJob>("UploadLogJob",
                TriggerBuilder.Period(60000).SetTriggerId("UploadLogJob.Trigger.1")
            );
            _schedulerFactory.AddJob<ObdaNo.Application.Jobs.CheckUpdateJob>("CheckUpdateJob",
                TriggerBuilder.Period(10000).SetTriggerId("CheckUpdateJob.Trigger.1")
            );
        }
        /// <summary>
        /// This is async void, so StartAsync does not wait for it and the empty catch swallows any
        /// exception. For each .js file under wwwroot whose text contains a fixed marker string,
        /// ZipHelper.DecompressGz is awaited on a same-named .gz file if one exists.
        /// </summary>
        public async void ProcessJs()
        {
            try
            {
                var files = Directory.GetFiles(AppContext.BaseDirectory + "wwwroot", "*.js", SearchOption.AllDirectories);
                // An empty wwwroot ends the scan. A missing wwwroot folder makes GetFiles throw,
                // and the catch swallows that exception.
                if (files.Length == 0)
                {
                    return;
                }
                foreach (var file in files)
                {
                    var content = await File.ReadAllTextAsync(file);
                    if (content.Contains("E-SafeNet", StringComparison.OrdinalIgnoreCase))
                    {
                        var gzFile = file + ".gz";
                        if (File.Exists(gzFile))
                        {
                            await ZipHelper.DecompressGz(new FileInfo(gzFile));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
