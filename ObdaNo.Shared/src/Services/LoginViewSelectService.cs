/*
 * Resolves the login window from the IoC container according to the LoginViewStyle setting in the
 * setup config.
 */
using ObdaNo.Shared.Views.Base;
using ObdaNo.Shared.Views.Logins;

using Furion.DependencyInjection;

using Infrastructure.Shared.Configs;

using CommunityToolkit.Mvvm.DependencyInjection;

using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Services;

public class LoginViewSelectService : ITransient, IPrivateDependency
{
    public LoginViewSelectService()
    {
    }

    /// <summary>
    /// 根据配置获取登录页面
    /// </summary>
    /// <returns></returns>
    public ViewBase GetView()
    {
        // V2 is used only when the setting's text fails to parse; a value that parses but is
        // neither V1 nor V2, such as the numeric text "7", reaches the default arm below and gets
        // LoginV1View.
        LoginViewStyle loginStyle = LoginViewStyle.V2;

        if (Enum.TryParse(typeof(LoginViewStyle), SetupConfig.Instance.LoginViewStyle.ToString(), out var style))
        {
            loginStyle = (LoginViewStyle)style;
        }

        ViewBase view = loginStyle switch
        {
            LoginViewStyle.V1 => Ioc.Default.GetRequiredService<LoginV1View>(),
            LoginViewStyle.V2 => Ioc.Default.GetRequiredService<LoginV2View>(),
            _ => Ioc.Default.GetRequiredService<LoginV1View>(),
        };

        return view;
    }
}
