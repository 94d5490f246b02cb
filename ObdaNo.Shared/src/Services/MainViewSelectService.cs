/*
 * Resolves the main window from the IoC container according to the MainViewStyle setting and makes
 * it the application's main window before returning it.
 */
using ObdaNo.Shared.Views.Base;
using ObdaNo.Shared.Views.Mains;

using Furion.DependencyInjection;

using Infrastructure.Shared.Configs;

using CommunityToolkit.Mvvm.DependencyInjection;

using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Services;

public class MainViewSelectService : ITransient, IPrivateDependency
{
    public MainViewSelectService()
    {
    }

    /// <summary>
    /// 根据配置获取主页
    /// </summary>
    /// <returns></returns>
    public ViewBase GetView()
    {
        // A setting that fails to parse, or parses to a value outside V1 to V5, ends up as
        // MainV1View.
        MainViewStyle mainViewStyle = MainViewStyle.V1;

        if (Enum.TryParse(typeof(MainViewStyle), SetupConfig.Instance.MainViewStyle.ToString(), out var style))
        {
            mainViewStyle = (MainViewStyle)style;
        }

        ViewBase view = mainViewStyle switch
        {
            MainViewStyle.V1 => Ioc.Default.GetRequiredService<MainV1View>(),
            MainViewStyle.V2 => Ioc.Default.GetRequiredService<MainV2View>(),
            MainViewStyle.V3 => Ioc.Default.GetRequiredService<MainV3View>(),
            MainViewStyle.V4 => Ioc.Default.GetRequiredService<MainV4View>(),
            MainViewStyle.V5 => Ioc.Default.GetRequiredService<MainV5View>(),
            _ => Ioc.Default.GetRequiredService<MainV1View>(),
        };

        // Later reads of Application.Current.MainWindow return this view; the setter checks thread
        // access, so GetView must run on the UI thread.
        System.Windows.Application.Current.MainWindow = view;
        return view;
    }
}
