using Furion;
using Furion.DataValidation;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Logging.Extensions;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using Microsoft.Extensions.Logging;

namespace ObdaNo.Web.Services
{
    ///<summary>
    ///系统配置
    ///</summary>
    public class ObdaNoWebConfigService : ConfigService<Configs.ObdaNoWebConfig>, IScoped
    {
    }
}
