/*
 * Prepares the web host's settings. BuildAppSettingsX rewrites the ports in the
 * semicolon-separated urls setting so that each points at a port that is either free or already
 * held by a process named eWeb. BuildManager fills in a default Manager address when none is set.
 * Both work on AppSettingsX and persist changes with Save. Port failures are written to the same
 * eWeb.log that CustomAction uses, and then rethrown.
 */
using Furion.DependencyInjection;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Web.Services
{
    using ObdaNo.Web.Setups;
    using Microsoft.AspNetCore.Http.Extensions;
    using System.Diagnostics;
    using System.Net.Sockets;

    public class AppSettingsXService
    {
        /// <summary>
        /// 根据网站url是否端口被占用调整端口号
        /// </summary>
        public static void BuildAppSettingsX()
        {
            try
            {
                // Nothing is adjusted when AppSettingsX.json already exists in the base directory.
                if(System.IO.File.Exists(AppContext.BaseDirectory + "AppSettingsX.json"))
                {
                    return;
                }
                var appsetting = AppSettingsX.Load();
                string urls = appsetting.urls;
                List<string> uris = new List<string>();
                foreach (var item in urls.Split(";"))
                {
                    if (!item.IsNullOrWhiteSpace())
                    {
                        var port = item.Split(':').Last().ToInt();
                        var newport = port;
                        // Probes upward in steps of 10. A port held by any other process is
                        // skipped, while a port held by a process named eWeb is kept. For example,
                        // if 5000 is held by another program and 5010 is free, the result is 5010.
                        while (true)
                    {
                        if (IPHelper.IsPortInUse(newport))
                        {
                            // Maps process ids to the ports they hold. Every process holding the
                            // candidate port is checked until one named eWeb is found.
                            var processPorts = ProcessHelper.GetProcessPorts();
                            var isCur = false;
                            foreach (var proc in processPorts)
                            {
                                if (proc.Value.Any(p => p == newport))
                                {
                                    var process = Process.GetProcessById(proc.Key);
                                    if (process is null)
                                    {
                                        continue;
                                    }
                                    var name = process.ProcessName;
                                    if (name == "eWeb")
                                    {
                                        isCur = true;
                                        break;
                                    }
                                }
                            }
                            if (isCur)
                            {
                                break;
                            }
                            newport += 10;
                        }
                        else
                        {
                            break;
                        }
                    }
                    var uri = item.Replace(":"+port.ToString(), ":" + newport.ToString(),StringComparison.OrdinalIgnoreCase);
                    uris.Add(uri);
                }
                }
                var newurls = string.Join(";", uris);
                // Saving is skipped when no port moved, so an unchanged configuration is not
                // rewritten.
                if(urls == newurls)
                {
                    return;
                }
                appsetting.urls = newurls;
                appsetting.Save();

            }
            catch (Exception ex)
            {

                CustomAction.DotnetRuntimeHelper.RuntimeLog.AppendLine("BuildAppSettingsX error: " + ex.ToString());
                CustomAction.DotnetRuntimeHelper.SaveRuntimeLog(Path.Combine(AppContext.BaseDirectory, "logs", "eWeb.log"));
                // The log is saved before rethrowing, so the failure is recorded and still reaches
                // the caller.
                throw;
            }
        }

        /// <summary>
        /// 构建Manager服务地址配置
        /// </summary>
        public static void BuildManager()
        {
            // Only a missing Manager object or an empty Url brings in the default address; an
            // existing Url is never overwritten.
            if ( AppSettingsX.Instance.Manager == null
                 || string.IsNullOrEmpty(AppSettingsX.Instance.Manager.Url))
            {
                AppSettingsX.Instance.Manager ??= new Manager();
                AppSettingsX.Instance.Manager.Url = "http://127.0.0.1:53366";
                AppSettingsX.Instance.Save();
            }
        }
    }
}
