/*
 * Writes embedded manifest resources of the executing assembly to disk. It creates a default
 * config.ini in the working directory only when no such file exists yet, so a user-edited file is
 * never overwritten.
 */
using System.Reflection;
using System.IO;

namespace Infrastructure.Shared.Helpers;

public class ResourceHelper
{
    /// <summary>
    /// 将资源文件resource释放出来保存到文件path中
    /// </summary>
    public static void ExtractFile(string resource,string path)
    {
        Stream? res = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
        // If the resource name is not found, the method writes nothing and reports nothing.
        if (res == null) return;
        BufferedStream resFile = new BufferedStream(res);
        // FileMode.Create replaces any existing file at path.
        FileStream newFile = new FileStream(path, FileMode.Create);
        byte[] buffer = new byte[1024];
        int bytes;
        while ((bytes = resFile.Read(buffer, 0, buffer.Length)) > 0)
        {
            newFile.Write(buffer, 0, bytes);
        }
        newFile.Flush();
        newFile.Close();
    }

    // 專案專用部分
    public static void ExtractConfigIniFile()
    {
        string configIni = "config.ini";

        //取得要抽取檔案的目標路徑
        string path = Path.Combine(Directory.GetCurrentDirectory(), configIni);

        if (File.Exists(path))
        {
            return;
        }

        // Takes the first resource whose full name contains config.ini in any letter case, so a
        // prefixed name ending in .config.ini still matches.
        string? resource = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(n => n.Contains(configIni, StringComparison.OrdinalIgnoreCase));
        if (resource == null) return;

        // 呼叫釋放資源檔案方法
        ExtractFile(resource, path);
    }
}
