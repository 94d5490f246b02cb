/*
 * Makes the native libraries in the Dlls subfolder of the application base directory loadable. It
 * adds that folder to the Win32 DLL search path and to the environment paths, then probes with a
 * native call. If the probe fails, it retries after switching the current directory and finally
 * copies the folder into the base directory. A separate method copies DbConfig.ini the same way,
 * and every failure is logged through Serilog, never rethrown.
 */
using Infrastructure.Shared.Helpers;
using LockSDK.Api.Apis;
using Serilog;
using System.Runtime.InteropServices;

namespace LockSDK.Api.Helpers
{
    public class DllPathHelper
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetDllDirectory(string lpPathName);

        public static void ProbingDllPath()
        {
              // The return value of SetDllDirectory is ignored, so a failure here shows up only at
              // the probe below.
              SetDllDirectory(AppContext.BaseDirectory + "Dlls\\");
            Infrastructure.Shared.Helpers.EnvironmentHelper.AddEnvironmentPaths(new[] { AppContext.BaseDirectory + "Dlls\\" });
           
            // The if has no braces, so its body is the whole try. A failed copy is logged and
            // execution falls through to the probe instead of returning.
            if (File.Exists(AppContext.BaseDirectory + "LockSDK.dll"))
                try
                {
                    FileHelper.CopyDirectory(AppContext.BaseDirectory + "Dlls\\", AppContext.BaseDirectory);
                    return;
                }
                catch (Exception ex)
                {
                    Log.Error($"{ex}");
                }
     
            try
            {
                 // This first P/Invoke call makes the runtime load the native library, so an
                 // exception here means the library could not be found or bound.
                 LockSdkDllApi.LS_SelectDoorLockType(5);
            }
            catch (Exception ex)
            {
                Log.Error($"{ex}");

                try
                {
                   // The changed current directory stays in effect for the rest of the process.
                   Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "DLLs"));
                    LockSdkDllApi.LS_SelectDoorLockType(5);
                }
                catch (Exception e)
                {
                    Log.Error($"{e}");
                    try
                    {
                        // As a last resort, the native files are placed beside the executable.
                        FileHelper.CopyDirectory(AppContext.BaseDirectory + "Dlls\\", AppContext.BaseDirectory);
                    }
                    catch (Exception ex2)
                    {
                        Log.Error($"{ex2}");
                    }
                   
                }
               
            }
        }
        /// <summary>
        /// 复制文件
        /// </summary>
        public static void CopyDbConfig()
        {
            // A missing source file does nothing, while an existing one overwrites the
            // base-directory copy.
            try
            {
                //复制到安装目录
                string sSource = Path.Combine(Path.Combine(AppContext.BaseDirectory, "DLLs"), "DbConfig.ini");
                if (File.Exists(sSource))
                {
                    File.Copy(sSource, Path.Combine(AppContext.BaseDirectory, "DbConfig.ini"), true);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error($"CopyDbConfig:{ex}");
            }
        }
    }
}
