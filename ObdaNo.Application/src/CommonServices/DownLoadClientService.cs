/*
 * Produces the downloadable client package and returns its path under wwwroot/Temps.
 * CreateOrGetZip makes sure the output, source and Setup folders exist, then either hands back the
 * cached zip or rebuilds it. A rebuild runs CreatePack, which writes UserConfig.json from the
 * server IP and port services and copies SetupConfig.json, the Runtimes folder and the top-level
 * Resources files into Setup\Pack, before the whole source folder is zipped. No state is kept in
 * memory; the write times of the zip, obdaNo.msi and UserConfig.json on disk decide whether a
 * rebuild is needed.
 */
using System;
using System.IO;
using System.Linq;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Infrastructure.Shared.Helpers;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application.CommonServices
{
    /// <summary>
    /// Builds obdaNo.zip of the client installer folder for download, and rebuilds it only when
    /// needed.
    /// </summary>
    public class DownLoadClientService : ITransient
    {
        private readonly global::Application.Contracts.IServerInfoServices _serverIpPortServices;

        public DownLoadClientService(global::Application.Contracts.IServerInfoServices serverIpPortServices)
        {
            _serverIpPortServices = serverIpPortServices;
        }

        public string CreateOrGetZip()
        {
            // The output folder is created on first use so that CreateZipFile has a place to write
            // the archive.
            var folder = $"{AppContext.BaseDirectory}/wwwroot/Temps";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // The source folder is created empty if it is missing, so a zip can still be built,
            // holding only what CreatePack adds.
            var directory = Path.Combine(AppContext.BaseDirectory, "Resources", "obdaNo");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var setup = Path.Combine(directory, "Setup");
            if (!Directory.Exists(setup))
            {
                Directory.CreateDirectory(setup);
            }

            var downFile = $"{folder}/obdaNo.zip";
            var msiFile = setup + "/obdaNo.msi";
            // The cached zip is reused unless obdaNo.msi or the refreshed UserConfig.json is newer
            // than it. If either file is missing, the pack is regenerated.
            if (File.Exists(downFile) && File.Exists(msiFile))
            {
                // UserConfig.json is refreshed before the time check. An IP or port change
                // therefore rewrites the file, gives it a newer write time, and forces a rebuild
                // in the check below.
                var cachedPack = Path.Combine(setup, "Pack");
                Directory.CreateDirectory(cachedPack);
                CreateUserConfig(cachedPack);
                // For example, an msi written at 10:00 against a zip written at 09:00 deletes the
                // zip and falls through to a full rebuild.
                if (File.GetLastWriteTime(msiFile) > File.GetLastWriteTime(downFile)
                    || File.GetLastWriteTime(cachedPack + "/UserConfig.json") > File.GetLastWriteTime(downFile))
                {
                    File.Delete(downFile);
                }
                else
                {
                    return downFile;
                }
            }

            //每次重新拷贝资源 生成Pack
            CreatePack(setup);
            // This is reached with an old zip still present when obdaNo.msi is missing, so that
            // zip is removed before the new one is written.
            if (File.Exists(downFile))
            {
                File.Delete(downFile);
            }
            // Zips the whole Resources\obdaNo folder, so the Setup\Pack written above is included.
            new DirectoryInfo(directory).CreateZipFile(downFile);
            return downFile;
        }
        /// <summary>
        /// Every copy into Pack overwrites existing files. A missing SetupConfig.json, Runtimes
        /// folder or Resources folder is skipped without an error.
        /// </summary>
        private void CreatePack(string setup)
        {
            var pack = Path.Combine(setup, "Pack");
            if (!Directory.Exists(pack))
            {
                Directory.CreateDirectory(pack);
            }

            //生成或更新UserConfig
            CreateUserConfig(pack);

            //拷贝SetupConfig
            CopySetupConfig(pack);
            //拷贝Runtimes
            CopyRuntimes(pack);
            //拷贝Resource
            CopyResources(pack);
        }
        /// <summary>
        /// Creates UserConfig.json once. Afterwards it is rewritten only when the first IP or the
        /// port changes; an IP-list-only change leaves the file as it is.
        /// </summary>
        private void CreateUserConfig(string pack)
        {
            var userConfigPath = pack + "/UserConfig.json";
            string configContentJson;
            if (!File.Exists(userConfigPath))
            {
                var userConfig = new UserConfig
                {
                    RemoteServerIp = _serverIpPortServices.GetFirstIp(),
                    RemoteServerPort = _serverIpPortServices.GetPort(),
                    RemoteServerIpList = _serverIpPortServices.GetAllIP(),
                    AppName = "obdaNo",
                };

                configContentJson = JsonHelper.ToJson(userConfig);
                FileHelper.WriteAllText(userConfigPath, configContentJson);
                return;
            }

            configContentJson = FileHelper.ReadAllText(userConfigPath);
            var userConfigObj = JsonHelper.ToObject<UserConfig>(configContentJson);
            // Both values are re-read from the services for each comparison and each assignment.
            if (userConfigObj.RemoteServerIp != _serverIpPortServices.GetFirstIp() || userConfigObj.RemoteServerPort != _serverIpPortServices.GetPort())
            {
                userConfigObj.RemoteServerIp = _serverIpPortServices.GetFirstIp();
                userConfigObj.RemoteServerPort = _serverIpPortServices.GetPort();
                // The IP list is refreshed only as part of a rewrite triggered by a change to the
                // first IP or the port.
                userConfigObj.RemoteServerIpList = _serverIpPortServices.GetAllIP();
                userConfigObj.AppName = "obdaNo";
                configContentJson = JsonHelper.ToJson(userConfigObj);
                FileHelper.WriteAllText(userConfigPath, configContentJson);
            }
        }
        /// <summary>
        /// The copy overwrites any earlier SetupConfig.json in Pack, so the package always carries
        /// the current file.
        /// </summary>
        private static void CopySetupConfig(string pack)
        {
            var setupPath = Path.Combine(AppContext.BaseDirectory, "SetupConfig.json");
            if (File.Exists(setupPath))
            {
                File.Copy(setupPath, Path.Combine(pack, "SetupConfig.json"), true);
            }
        }
        /// <summary>
        /// The whole Runtimes tree is copied through FileHelper.CopyDirectory, unlike
        /// CopyResources, which copies only top-level files.
        /// </summary>
        private static void CopyRuntimes(string pack)
        {
            var runtimesPath = Path.Combine(AppContext.BaseDirectory, "Runtimes");
            if (Directory.Exists(runtimesPath))
            {
                FileHelper.CopyDirectory(runtimesPath, Path.Combine(pack, "Runtimes"));
            }
        }
        /// <summary>
        /// Copies only the top-level files of Resources, not subfolders; a file that fails to copy,
        /// such as one that is locked, is skipped.
        /// </summary>
        private static void CopyResources(string pack)
        {
            var resourcePath = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(resourcePath))
            {
                return;
            }

            if (!Directory.Exists(Path.Combine(pack, "Resources")))
            {
                Directory.CreateDirectory(Path.Combine(pack, "Resources"));
            }
            var fileNames = Directory.GetFiles(resourcePath).ToList();
            foreach (var fileName in fileNames)
            {
                try
                {
                    // Files land flat in Pack\Resources under their original names, overwriting
                    // earlier copies.
                    File.Copy(fileName, Path.Combine(pack, "Resources", Path.GetFileName(fileName)), true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
