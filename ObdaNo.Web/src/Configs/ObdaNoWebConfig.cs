/*
 * Declares the framework configuration type, derived from Config, with one constant: the cookie
 * key under which the selected UI language is stored.
 */
using Furion;
using Furion.Logging.Extensions;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.MessageBoxs;
using LockSDK.Api;
using LockSDK.Service;
using Microsoft.Extensions.Hosting;

namespace ObdaNo.Web.Configs
{
    /// <summary>
    /// 框架配置
    /// </summary>
    public class ObdaNoWebConfig : Config
    {
        public const string LangCookieKey = "LangCookieKey";
    }
}
