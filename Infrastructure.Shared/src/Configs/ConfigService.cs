using Infrastructure.Shared.Helpers;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Configs
{
    /// <summary>
    /// 配置服务：每个配置一个 JSON 文件，位于 ProgramData\{入口程序名}\{配置类名}.json
    /// </summary>
    public class ConfigService<T> where T : Config, new()
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigFilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "Infrastructure.Shared",
            typeof(T).Name + ".json");

        /// <summary>
        /// 读取配置；文件不存在时返回新配置，读取失败时返回带 Exception 的新配置
        /// </summary>
        public virtual T GetConfig()
        {
            try
            {
                if (!File.Exists(ConfigFilePath))
                {
                    return new T();
                }
                return FileHelper.ReadAllText(ConfigFilePath).ToObject<T>() ?? new T();
            }
            catch (Exception e)
            {
                return new T { Exception = e };
            }
        }

        /// <inheritdoc cref="GetConfig"/>
        public virtual Task<T> GetConfigAsync()
        {
            return Task.Run(() => GetConfig());
        }

        /// <summary>
        /// 保存配置（失败时抛出异常）
        /// </summary>
        public void SaveConfig(T config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
            FileHelper.WriteAllText(ConfigFilePath, config.ToJson());
        }

        /// <inheritdoc cref="SaveConfig"/>
        public Task SaveConfigAsync(T config)
        {
            return Task.Run(() => SaveConfig(config));
        }

        /// <summary>
        /// 保存配置并授予 Everyone/Users 访问权限
        /// </summary>
        public void SaveConfigAndGrantPermission(T config)
        {
            SaveConfig(config);
            FileFolderAccessControlHelper.AddSecurityControll2File(ConfigFilePath);
        }
    }
}
