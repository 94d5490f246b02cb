using Infrastructure.Shared.Helpers;
using System;
using System.IO;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Configs
{
    /// <summary>
    /// 安装配置（程序目录下的 SetupConfig.json，由安装程序写入）
    /// </summary>
    public class SetupConfig
    {
        private static SetupConfig _instance;

        /// <summary>
        /// 程序目录下的安装配置
        /// </summary>
        public static SetupConfig Instance => _instance ??= Load();

        /// <summary>
        /// 配置文件路径
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; private set; }

        /// <summary>
        /// 客户端软件名称
        /// </summary>
        public string CuxSoftWareName { get; set; }

        /// <summary>
        /// 服务端软件名称
        /// </summary>
        public string CuxServerSoftWareName { get; set; }

        /// <summary>
        /// 版权
        /// </summary>
        public string CuxCopyRight { get; set; }

        public string CuxContact1 { get; set; }
        public string CuxContact2 { get; set; }
        public string CuxContact3 { get; set; }
        public string CuxContact4 { get; set; }

        /// <summary>
        /// 主界面风格（MainViewStyle 的值 1-5）
        /// </summary>
        public int? MainViewStyle { get; set; }

        /// <summary>
        /// 登录界面风格（LoginViewStyle 的值 1-2）
        /// </summary>
        public int? LoginViewStyle { get; set; }

        /// <summary>
        /// 新发卡器注册方式
        /// </summary>
        public NewReaderRegisterMode? NewReaderRegisterMode { get; set; }

        /// <summary>
        /// 安装时选择的语言（程序首次启动时取用后清空）
        /// </summary>
        public string LanguageCode { get; set; }

        /// <summary>
        /// 字体
        /// </summary>
        public string FontFamily { get; set; }

        /// <summary>
        /// 读取程序目录下的 SetupConfig.json
        /// </summary>
        public static SetupConfig Load()
        {
            return Load(Path.Combine(AppContext.BaseDirectory, "SetupConfig.json"));
        }

        /// <summary>
        /// 读取指定的配置文件，不存在时返回空配置
        /// </summary>
        public static SetupConfig Load(string path)
        {
            var config = File.Exists(path) ? FileHelper.ReadAllText(path).ToObject<SetupConfig>() : null;
            config ??= new SetupConfig();
            config.FilePath = path;
            return config;
        }

        /// <summary>
        /// 保存到读取时的文件
        /// </summary>
        public void Save()
        {
            FileHelper.WriteAllText(FilePath, this.ToJson());
        }
    }
}
