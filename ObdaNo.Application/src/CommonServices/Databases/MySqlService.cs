/*
 * Locates, installs and starts a local MySQL 5.7 server running as a Windows service. Paths to
 * mysqld.exe, my.ini and mysqldump.exe are resolved in three steps: from the saved application
 * config, then by scanning ready fixed drives, then by copying a bundled template onto a disk
 * picked by DriverHelper. Whichever step succeeds, its path is written back to the config. Init
 * must run before IsRunning or StartMySqlService, because both use the nssm.exe path it derives
 * from the mysqld.exe location. StartMySqlService loops through install, start and
 * remove-and-reinstall steps until the service runs or a step fails for good.
 */
using Infrastructure.Shared.Extensions;
using Furion.DependencyInjection;
using Serilog;
using System.Linq;
using System.Management;
using Infrastructure.Shared;
using Application;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Configs;

namespace ObdaNo.Application.CommonServices.Databases
{
    /// <summary>
    /// Singleton lifetime, so the paths set by Init and the _isStartingMySqlService flag are shared
    /// by every caller.
    /// </summary>
    public class MySqlService : ISingleton
    {
        /// <summary>
        /// Name under which nssm installs, queries, starts and removes the service.
        /// </summary>
        private const string MysqlServiceName = "ObdaNo.Mysql.Service";

        private readonly ApplicationConfigService _applicationConfigService;
        public MySqlService(ApplicationConfigService applicationConfigService)
        {
            _applicationConfigService = applicationConfigService;
        }
        public string MysqldPath { get; set; }
        public string MysqlNssm { get; set; }

        /// <summary>
        /// Resolving the mysqld path may copy the database template to disk and save the config.
        /// nssm.exe is expected in the same bin folder as mysqld.exe, e.g.
        /// ...\mysql-5.7.10-win32\bin\nssm.exe.
        /// </summary>
        public void Init()
        {
            MysqldPath = GetMysqldPath();
            MysqlNssm = Path.GetDirectoryName(MysqldPath) + "\\nssm.exe";
        }

        public bool IsRunning()
        {
          // True only for SERVICE_RUNNING; pending or stopped states count as not running.
          return  NssmHelper.GetServiceStatus(MysqlServiceName, MysqlNssm) ==  ServiceStatusEnum.SERVICE_RUNNING;
        }

        /// <summary>
        /// Set while the loop below runs, so a call that finds it set returns at once instead of
        /// starting a second loop. It is reset in finally, so an exception does not leave it set.
        /// </summary>
        bool _isStartingMySqlService = false;
        public void StartMySqlService(object view)
        {
            string res = default;
            try
            {
                if (_isStartingMySqlService)
                {
                    return;
                }

                try
                {
                    _isStartingMySqlService = true;

                    // Each pass re-reads the status. A running service ends the loop, a status at
                    // or below SERVICE_ERROR triggers an install, and any other status goes
                    // straight to a start attempt.
                    while (true)
                    {
                        var serviceStatus = NssmHelper.GetServiceStatus(MysqlServiceName, MysqlNssm);
                        if (serviceStatus == ServiceStatusEnum.SERVICE_RUNNING)
                        {
                            Log.Information($"服务[{MysqlServiceName}]已在运行");
                            break;
                        }
                        // Relies on the numeric order of ServiceStatusEnum: every value up to
                        // SERVICE_ERROR is treated as needing an install.
                        if (serviceStatus <= ServiceStatusEnum.SERVICE_ERROR)
                        {
                             Log.Information($"正在安装服务[{MysqlServiceName}][{serviceStatus}],请稍等...");
                            //变更相对路径为绝对路径
                            var configPath =$"--defaults-file=\"{GetMysqlConfigPath()}\"";
                            // The service runs mysqld with --defaults-file pointing at the
                            // resolved my.ini, quoted so a path containing spaces stays one
                            // argument. A failed install ends the loop.
                            var instally = NssmHelper.InstallService(MysqlServiceName, MysqldPath, configPath, MysqlNssm);
                            if (!instally.Succeed)
                            {
                                Log.Information($"安装服务[{MysqlServiceName}]失败[{instally.msg}]");
                                break;
                            }
                            Log.Information($"安装服务[{MysqlServiceName}]成功");
                        }

                        Log.Information($"正在启动服务[{MysqlServiceName}],请稍等...");


                        // StartService reports its output in res and success ends the loop. Output
                        // containing SERVICE_START_PENDING falls through, and the next pass
                        // re-reads the status without any delay.
                        if (NssmHelper.StartService(MysqlServiceName, out res, MysqlNssm))
                        {
                            Log.Information($"启动服务[{MysqlServiceName}]成功");
                            break;
                        }
                        else if (res.Contains("SERVICE_START_PENDING", StringComparison.OrdinalIgnoreCase))
                        {
                            Log.Information($"服务[{MysqlServiceName}]正在启动中[{res}]");
                        }
                        else
                        {
                            // When the service is still registered as valid, the start failure is
                            // final. Otherwise the service is removed so the next pass can install
                            // it again.
                            if (NssmHelper.CheckServiceIsValid(MysqlServiceName))
                            {
                                Log.Information($"启动服务[{MysqlServiceName}]失败[{res}]");
                                break;
                            }
                            Log.Information($"启动服务[{MysqlServiceName}]失败[{res}],尝试删除服务,并重新安装启动");
                            NssmHelper.RemoveService(MysqlServiceName, MysqlNssm);
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex.ToString());
                }
                finally
                {
                    _isStartingMySqlService = false;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Checks, in order, a saved path that still exists, the first ready fixed drive holding
        /// the bundled layout, and a fresh copy of the template. The result is saved, so later
        /// calls stop at the first check while the file exists.
        /// </summary>
        public string GetMysqldPath()
        {
            var appConfig = _applicationConfigService.GetConfig();
            if (appConfig.MysqldPath.IsNotNullOrEmpty()&&File.Exists(appConfig.MysqldPath))
            {
                return appConfig.MysqldPath;
            }
            // Only ready fixed drives are searched, in the order GetDrives returns them; the first
            // match wins.
            foreach (var driveInfo in DriveInfo.GetDrives().Where(driveInfo =>
            driveInfo != null
            && driveInfo.IsReady
            && driveInfo.DriveType == DriveType.Fixed))
            {
                var path = driveInfo.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\bin\\mysqld.exe";
                if (File.Exists(path))
                {
                    appConfig.MysqldPath = path;
                    _applicationConfigService.SaveConfig(appConfig);
                    return appConfig.MysqldPath;
                }
            }
            // Reached only when no scanned drive has the file. The drive name returned by
            // InstallDatabases is prefixed to the same relative path.
            var mysqldDiskPath = InstallDatabases();
            // The drive name already ends in a backslash, so the path has a double one, like
            // C:\\\ObdaNo.Databases; Windows accepts it.
            appConfig.MysqldPath= mysqldDiskPath + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\bin\\mysqld.exe";
            _applicationConfigService.SaveConfig(appConfig);
            return appConfig.MysqldPath;
        }

        /// <summary>
        /// Same three-step lookup as GetMysqldPath, applied to my.ini. StartMySqlService uses the
        /// result to build the --defaults-file argument.
        /// </summary>
        public string GetMysqlConfigPath()
        {
            var appConfig = _applicationConfigService.GetConfig();
            if (appConfig.MysqlConfigPath.IsNotNullOrEmpty()&& File.Exists(appConfig.MysqlConfigPath))
            {
                return appConfig.MysqlConfigPath;
            }
            foreach (var driveInfo in DriveInfo.GetDrives().Where(driveInfo =>
driveInfo != null
&& driveInfo.IsReady
&& driveInfo.DriveType == DriveType.Fixed))
            {
                var path = driveInfo.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\my.ini";
                if (File.Exists(path))
                {
                    appConfig.MysqlConfigPath = path;
                    _applicationConfigService.SaveConfig(appConfig);
                    return appConfig.MysqlConfigPath;
                }
            }
            // If this call installs the template, the returned my.ini already carries any 4K
            // adjustment made during InstallDatabases.
            var mysqldDiskPath = InstallDatabases();
            appConfig.MysqlConfigPath = mysqldDiskPath + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\my.ini";
            _applicationConfigService.SaveConfig(appConfig);
            return appConfig.MysqlConfigPath;
        }

        /// <summary>
        /// Same three-step lookup, applied to mysqldump.exe.
        /// </summary>
        public string GetMysqlDumpPath()
        {
            var appConfig = _applicationConfigService.GetConfig();
            if (appConfig.MysqlDumpPath.IsNotNullOrEmpty() && File.Exists(appConfig.MysqlDumpPath))
            {
                return appConfig.MysqlDumpPath;
            }
            foreach (var driveInfo in DriveInfo.GetDrives().Where(driveInfo =>
driveInfo != null
&& driveInfo.IsReady
&& driveInfo.DriveType == DriveType.Fixed))
            {
                var path = driveInfo.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\bin\\mysqldump.exe";
                if (File.Exists(path))
                {
                    appConfig.MysqlDumpPath = path;
                    _applicationConfigService.SaveConfig(appConfig);
                    return appConfig.MysqlDumpPath;
                }
            }
            // Each getter falls back to InstallDatabases on its own, so reaching this line copies
            // the template even if another getter already did.
            var mysqldDiskPath = InstallDatabases();
            appConfig.MysqlDumpPath = mysqldDiskPath + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\bin\\mysqldump.exe";
            _applicationConfigService.SaveConfig(appConfig);
            return appConfig.MysqlDumpPath;
        }
        /// <summary>
        /// 选择空余空间最大的磁盘安装数据库
        /// </summary>
        /// <returns></returns>
        private string InstallDatabases()
        {
            // The template folder sits beside the application binaries, and its whole tree is
            // copied to <drive>\ObdaNo.Databases.
            var templatePath = AppContext.BaseDirectory + "\\ObdaNo.Databases.Template";
            // 获取可用空间最多的驱动器
            var maxDriver = DriverHelper.GetMaxDriver();
            //拷贝模板到目标磁盘
            FileHelper.CopyFilesRecursively(templatePath, maxDriver.Name + "\\ObdaNo.Databases");
            // Only the freshly copied my.ini is adjusted. An existing installation found by a
            // drive scan is not checked for sector size.
            if (Is4KSectorDrive(maxDriver))
            {
                ConfigureMysqlFor4KSector(Path.Combine(maxDriver.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32", "my.ini"));
            }
            // Returns the drive root, such as "D:\", which callers join with
            // "\\ObdaNo.Databases\\...".
            return maxDriver.Name;
        }

        /// <summary>
        /// Maps the logical drive to its partitions, then to the physical disk index. It reads
        /// LogicalSectorSize from MSFT_Disk, and falls back to Win32_DiskDrive when the Storage
        /// namespace throws or reports no size. The first disk that reports a size decides: 4096 or
        /// more returns true, 512 returns false. A WMI failure, or no partition with a DiskIndex,
        /// returns false.
        /// </summary>
        private static bool Is4KSectorDrive(DriveInfo drive)
        {
            try
            {
                // WMI keys logical disks as "C:", so the trailing backslash of "C:\" is removed.
                var deviceId = drive.Name.TrimEnd('\\');
                using (var logicalDiskSearcher = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{deviceId}'}} WHERE AssocClass=Win32_LogicalDiskToPartition"))
                {
                    // Caps each WMI query at five seconds so a slow provider cannot stall
                    // installation indefinitely.
                    logicalDiskSearcher.Options.Timeout = TimeSpan.FromSeconds(5);
                    foreach (var partition in logicalDiskSearcher.Get())
                    {
                        if (partition["DiskIndex"] == null)
                            continue;
                        var diskIndex = Convert.ToUInt32(partition["DiskIndex"]);
                        try
                        {
                            using (var storageSearcher = new ManagementObjectSearcher("root\\Microsoft\\Windows\\Storage", $"SELECT LogicalSectorSize FROM MSFT_Disk WHERE Number={diskIndex}"))
                            {
                                storageSearcher.Options.Timeout = TimeSpan.FromSeconds(5);
                                foreach (var disk in storageSearcher.Get())
                                {
                                    if (disk["LogicalSectorSize"] != null)
                                        return Convert.ToUInt64(disk["LogicalSectorSize"]) >= 4096;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning($"读取磁盘[{diskIndex}]物理扇区大小失败，尝试兼容查询: {ex.Message}");
                        }
                        using (var diskSearcher = new ManagementObjectSearcher($"SELECT BytesPerSector FROM Win32_DiskDrive WHERE Index={diskIndex}"))
                        {
                            diskSearcher.Options.Timeout = TimeSpan.FromSeconds(5);
                            foreach (var disk in diskSearcher.Get())
                            {
                                return Convert.ToUInt32(disk["BytesPerSector"]) >= 4096;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"检测磁盘[{drive.Name}]扇区大小失败: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Sets innodb_flush_method=normal in the [mysqld] section. A failure only logs a warning,
        /// so installation goes on with the template's settings.
        /// </summary>
        private static void ConfigureMysqlFor4KSector(string mysqlConfigPath)
        {
            try
            {
                IniHelperX.Init(mysqlConfigPath);
                IniHelperX.WriteString("mysqld", "innodb_flush_method", "normal");
                Log.Information($"检测到4K扇区磁盘，已更新MySQL配置[{mysqlConfigPath}]的innodb_flush_method=normal");
            }
            catch (Exception ex)
            {
                Log.Warning($"更新MySQL配置[{mysqlConfigPath}]失败: {ex}");
            }
        }

        /// <summary>
        /// Matches the exact connector message for an unreachable server; any other wording returns
        /// false.
        /// </summary>
        public static bool IsStopped(Exception ex)
        {
            if (ex.Message == "Unable to connect to any of the specified MySQL hosts.")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查数据库连接是否达到最大用户连接数
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsMoreThanMaxUserConnections(Exception ex)
        {
            // The Contains check ignores case and matches any message mentioning
            // max_user_connections, whichever user it names.
            if (ex.Message == "User root already has more than 'max_user_connections' active connections" || ex.Message.Contains("max_user_connections", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

    }


}
