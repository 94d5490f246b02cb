/*
 * Binds the shared render-mode service to this application's UserConfig type, taking the
 * user-config service through the constructor and adding no behavior.
 */
using ObdaNo.Domain.Shared;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using System.Drawing.Drawing2D;
using WinWpf.Shared.Services;
using Rectangle = System.Drawing.Rectangle;

namespace ObdaNo.Shared.Services;

    public class RenderModeService : WinWpf.Shared.Services.RenderModeService<UserConfig>
    {
        public RenderModeService(UserConfigService userConfigService) : base(userConfigService)
        {
        }
    }
