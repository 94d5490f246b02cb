/*
 * Restarts the client: shows a localized warning that the database was restored and a new login is
 * needed, disposes the single-app helper, launches the current executable again, then stops this
 * host.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.MessageBoxs;
using Microsoft.Extensions.Hosting;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace ObdaNo.Domain.Shared;

public class ClientVar : Infrastructure.Shared.Models.ClientVar, ISingleton
{
    public void RestartClientAfterRestoreDb()
    {
        MessageBoxNativeX.ShowWarning(L.Text["系统数据库已还原\r\n需要重新登陆系统才能正常使用"]);
        SingleAppHelper.Dispose();
        ProcessHelper.Start(ProcessHelper.GetCurrentProcessFileName());
        Ioc.Default.GetRequiredService<IHostApplicationLifetime>().StopApplication();
    }
}
