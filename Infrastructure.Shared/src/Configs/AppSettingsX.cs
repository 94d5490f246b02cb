using Infrastructure.Shared.Helpers;
using System;
using System.IO;

namespace Infrastructure.Shared.Configs
{
    /// <summary>
    /// 服务端自定义配置（程序目录下的 AppSettingsX.json）
    /// </summary>
    public class AppSettingsX
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public static string FilePath => AppContext.BaseDirectory + "AppSettingsX.json";

        private static AppSettingsX _instance;

        public static AppSettingsX Instance => _instance ??= Load();

        /// <summary>
        /// 网站地址，多个以“;”分隔
        /// </summary>
        public string urls { get; set; } = "http://0.0.0.0:5024";

        /// <summary>
        /// 服务器外网地址
        /// </summary>
        public string ServerExternalIp { get; set; }

        /// <summary>
        /// 管理端
        /// </summary>
        public Manager Manager { get; set; }

        /// <summary>
        /// 读取配置，文件不存在时返回默认配置
        /// </summary>
        public static AppSettingsX Load()
        {
            var config = File.Exists(FilePath) ? FileHelper.ReadAllText(FilePath).ToObject<AppSettingsX>() : null;
            return config ?? new AppSettingsX();
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void Save()
        {
            FileHelper.WriteAllText(FilePath, this.ToJson());
        }
    }

    /// <summary>
    /// 管理端配置
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// 管理端地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 无客户端时是否退出
        /// </summary>
        public bool ExitWhenNoClients { get; set; }

        /// <summary>
        /// 无客户端后延迟退出秒数
        /// </summary>
        public int ExitDelaySeconds { get; set; }

        /// <summary>
        /// 启动时是否打开浏览器
        /// </summary>
        public bool OpenBrowser { get; set; }
    }
}
