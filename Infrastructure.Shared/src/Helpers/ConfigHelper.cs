using System.Collections.Generic;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 读取扁平 JSON 配置文件（如语言包 Lang.xx.json）
    /// </summary>
    public class ConfigHelper
    {
        public ConfigHelper(string path)
        {
            ConfigurationRoot = FileHelper.ReadAllText(path).ToObject<Dictionary<string, string>>() ?? [];
        }

        /// <summary>
        /// 键值对
        /// </summary>
        public Dictionary<string, string> ConfigurationRoot { get; }
    }
}
