/*
 * Binds the generic ConfigService base to UserConfig, adding nothing of its own beyond the base
 * constructor.
 */
using Infrastructure.Shared.Configs;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Nodes;
using Winform.Base.Shared.Config;

namespace Winform.Base.Shared.Config;
/// <summary>
/// 用户配置服务
/// </summary>
public class UserConfigService : ConfigService<UserConfig>
{
    public UserConfigService() : base()
    {

    }
}
