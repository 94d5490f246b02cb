/*
 * Holds per-user settings on the shared Config base: the constructor seeds remote update server
 * defaults, UpdatePath is rebuilt from UpdateSource and AppName when read, and LanguageCode goes
 * through SetProperty.
 */
using Infrastructure.Shared.Configs;
using System.Text.Json.Serialization;

namespace Winform.Base.Shared.Config;

/// <summary>
/// 用户配置基类
/// </summary>
public partial class UserConfig : Infrastructure.Shared.Configs.Config
{
    private string? _LanguageCode;

    public UserConfig()
    {
        List<string> ipAddresses = ["updates.example"];
        RemoteServerIpList = ipAddresses;
        RemoteServerPort = 443;
        CurrentVersionNo = 1002;

    }

    /// <summary>
    /// 升级路径xml文件配置
    /// 改成根据服务器配置选项动态生成
    /// </summary>
    [JsonIgnore]
    public override string UpdatePath
    {
        get
        {
            // Stable and Test overwrite the backing field with a path under AppName; any other
            // UpdateSource returns whatever the setter last stored.
            switch (UpdateSource)
            {
                case UpdateSource.Stable:
                    _updatePath = "/" + AppName + "/Updates/AutoUpdaterStarter.xml";
                    break;

                case UpdateSource.Test:
                    _updatePath = "/" + AppName + "/Updates/AutoUpdaterStarterTest.xml";
                    break;
            }
            return _updatePath;
        }
        set
        {
            SetProperty(ref _updatePath, value);
        }
    }

    /// <summary>
    /// 设置当前区域语言代码如“zh”，“en”等
    /// </summary>
    public string LanguageCode
    {
        // Reads as an empty string until a code is set.
        get => _LanguageCode ?? "";
        set => SetProperty(ref _LanguageCode, value);
    }

}
