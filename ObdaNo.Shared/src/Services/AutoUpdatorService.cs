/*
 * Binds the generic auto-updater service to UserConfig and passes the user config service to its
 * base.
 */
using ObdaNo.Domain.Shared;
using WinWpf.Shared.Services;

namespace ObdaNo.Shared.Services
{
    public class AutoUpdatorService : AutoUpdatorService<UserConfig>
    {
        public AutoUpdatorService(UserConfigService userConfigService) : base(userConfigService)
        {
        }
    }
}
