/*
 * Reads and persists the process-wide WPF render mode through a ConfigService, storing the
 * RenderMode as an int in the config. Each set call applies the mode to
 * RenderOptions.ProcessRenderMode immediately and saves it. ToggleRenderMode switches between
 * Default and SoftwareOnly and returns whether hardware rendering is now selected.
 */
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using System.Windows.Interop;
using System.Windows.Media;

namespace WinWpf.Shared.Services;

/// <summary>
/// 处理UI显示应用时又渲染模式
/// </summary>
public class RenderModeService<T> : ITransient where T : Config, new()
{
    private ConfigService<T> cm;

    public RenderModeService(ConfigService<T> userConfigService)
    {
        cm = userConfigService;
    }

    /// <summary>
    /// 照顾没见过锁存七的人、直接软件吧
    /// <para>这个可能会导致用户设置的渲染模式丢失</para>
    /// </summary>
    public void InitRender()
    {
        // The high word of RenderCapability.Tier is the tier number. Tier 0 forces software
        // rendering, but the assignment after the switch always replaces it with the configured
        // mode.
        int renderModel = RenderCapability.Tier >> 16;

        switch (renderModel)
        {
            case 0:
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                break;
            case 1:
                break;
            default:
                break;
        }
        RenderOptions.ProcessRenderMode = GetRenderMode();
    }

    public RenderMode GetRenderMode()
    {
        return (RenderMode)cm.GetConfig().RenderMode;
    }

    /// <summary>
    /// 2设置渲染模式
    /// </summary>
    /// <param name="renderMode"></param>
    public void SetRenderMode(RenderMode renderMode)
    {
        RenderOptions.ProcessRenderMode = renderMode;

        var s = cm.GetConfig();
        s.RenderMode = renderMode.ToInt();
        cm.SaveConfig(s);
    }

    /// <summary>
    /// 3、现渲染模式
    /// </summary>
    /// <returns></returns>
    public bool IsHardwareRender() => this.GetRenderMode() == RenderMode.Default;

    public void SetSoftwareRender()
    {
        SetRenderMode(RenderMode.SoftwareOnly);
    }
    public void SetHardwareRender()
    {
        SetRenderMode(RenderMode.Default);
    }
    public bool ToggleRenderMode()
    {
        if (this.IsHardwareRender())
        {
            this.SetSoftwareRender();
            return false;
        }
        else
        {
            this.SetHardwareRender();
            return true;
        }
    }
}
