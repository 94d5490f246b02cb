using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Configs
{
    /// <summary>
    /// 配置基类（可通知属性变更，由 ConfigService 以 JSON 文件保存）
    /// </summary>
    public abstract class Config : ObservableObject
    {
        /// <summary>
        /// 升级路径（子类按 UpdateSource 重写）
        /// </summary>
        protected string _updatePath;

        [JsonIgnore]
        public virtual string UpdatePath
        {
            get => _updatePath;
            set => SetProperty(ref _updatePath, value);
        }

        private UpdateSource _updateSource;
        /// <summary>
        /// 升级源
        /// </summary>
        public UpdateSource UpdateSource
        {
            get => _updateSource;
            set => SetProperty(ref _updateSource, value);
        }

        private string _appName = Assembly.GetEntryAssembly()?.GetName().Name;
        /// <summary>
        /// 程序名称（默认为入口程序集名称）
        /// </summary>
        public string AppName
        {
            get => _appName;
            set => SetProperty(ref _appName, value);
        }

        private List<string> _remoteServerIpList = [];
        /// <summary>
        /// 服务器地址列表
        /// </summary>
        public List<string> RemoteServerIpList
        {
            get => _remoteServerIpList;
            set => SetProperty(ref _remoteServerIpList, value);
        }

        private string _remoteServerIp;
        /// <summary>
        /// 服务器地址
        /// </summary>
        public string RemoteServerIp
        {
            get => _remoteServerIp;
            set => SetProperty(ref _remoteServerIp, value);
        }

        private int _remoteServerPort;
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int RemoteServerPort
        {
            get => _remoteServerPort;
            set => SetProperty(ref _remoteServerPort, value);
        }

        private int _currentVersionNo;
        /// <summary>
        /// 当前版本号
        /// </summary>
        public int CurrentVersionNo
        {
            get => _currentVersionNo;
            set => SetProperty(ref _currentVersionNo, value);
        }

        private int _renderMode;
        /// <summary>
        /// 渲染模式（WPF RenderMode 的整数值）
        /// </summary>
        public int RenderMode
        {
            get => _renderMode;
            set => SetProperty(ref _renderMode, value);
        }

        /// <summary>
        /// 读取配置时发生的异常（不保存）
        /// </summary>
        [JsonIgnore]
        public Exception Exception { get; set; }

        /// <summary>
        /// 服务器基地址，如 http://127.0.0.1:5024
        /// </summary>
        [JsonIgnore]
        public string ServerBaseAddress => BuildBaseAddress(RemoteServerIp, RemoteServerPort);

        /// <summary>
        /// 由地址和端口组成基地址（443 端口用 https）
        /// </summary>
        public string BuildBaseAddress(string ip, int port)
        {
            return $"{(port == 443 ? "https" : "http")}://{ip}:{port}";
        }

        /// <summary>
        /// 升级地址
        /// </summary>
        public virtual string GetUpdateUrl()
        {
            return BuildBaseAddress(RemoteServerIp ?? RemoteServerIpList?.FirstOrDefault(), RemoteServerPort) + UpdatePath;
        }

        /// <summary>
        /// 升级地址列表：先 GetUpdateUrl，再每个服务器地址一条
        /// </summary>
        public List<string> GetUpdateUrlList()
        {
            var urls = new List<string> { GetUpdateUrl() };
            foreach (var ip in RemoteServerIpList ?? [])
            {
                urls.Add(BuildBaseAddress(ip, RemoteServerPort) + UpdatePath);
            }
            return urls.Distinct().ToList();
        }
    }
}
