/*
 * Startup and request helpers for the management site. InitializeManagerLanguage settles the
 * language code and publishes it to L. FilterManagerRequestAsync limits which paths reach the
 * pipeline. OpenManagerBrowser opens the /manage page, impersonating the active user when running
 * as SYSTEM. After a successful launch, a check waits 15 seconds and then shows a warning with the
 * URL unless MarkManagerPageOpened has been called. Two static int flags, handled through
 * Interlocked and Volatile, link these steps across threads and limit the warning to once per
 * process.
 */
using Application;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.MessageBoxs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32.SafeHandles;
using Serilog;
using System.Security.Principal;
using System.Threading.Tasks;

namespace ObdaNo.Web.Components.Manage.Shared;

public static class ManageHelper
{
    /// <summary>
    /// Set to 1 by MarkManagerPageOpened and read by the delayed check; nothing resets it.
    /// </summary>
    private static int _managerPageOpened;
    /// <summary>
    /// Lets ShowOpenBrowserWarning run only once, even when both the launch failure path and the
    /// delayed check reach it.
    /// </summary>
    private static int _openBrowserWarningShown;

    public static void InitializeManagerLanguage(this WebApplication app)
    {
        var applicationConfigService = app.Services.GetRequiredService<ApplicationConfigService>();
        var applicationConfig = applicationConfigService.GetConfig();
        #region 为了兼容1.8.1.922及以下版本
        // A language stored in SetupConfig is moved into the application config and then cleared
        // and saved there, so the move happens only on the first start after such a value exists.
        if (SetupConfig.Instance.LanguageCode != null)
        {
            applicationConfig.LanguageCode = SetupConfig.Instance.LanguageCode;
            applicationConfigService.SaveConfig(applicationConfig);
            SetupConfig.Instance.LanguageCode = null;
            SetupConfig.Instance.Save();
        }
        #endregion
        // Fallback order: the supported culture that matches the UI culture, then the first
        // supported culture, then the current UI culture's name. The result is saved, so later
        // starts skip this step.
        if (string.IsNullOrEmpty(applicationConfig.LanguageCode))
        {
            var serror = LanguageHelper.GetCultures();
            var defaultCulture = LanguageHelper.GetMatchUICulture(serror)
                ?? serror.FirstOrDefault();
            applicationConfig.LanguageCode = defaultCulture?.Name
                ?? System.Globalization.CultureInfo.CurrentUICulture.Name;
            applicationConfigService.SaveConfig(applicationConfig);
        }
        // L.Text reads this static value, so this must run before any localized text is requested.
        L.LanguageCode = applicationConfig.LanguageCode;
    }

    public static async Task FilterManagerRequestAsync(HttpContext context, Func<Task> next)
    {
        var path = context.Request.Path;
        if (path == "/")
        {
            context.Response.Redirect("/manage");
            return;
        }

        // Examples: /manage/settings passes by segment, and /favicon.png passes by extension.
        // /manager fails the /manage segment test, has no extension, and gets 404. Any path
        // starting with "/_" also passes.
        var allowed = path.StartsWithSegments("/manage", StringComparison.OrdinalIgnoreCase)
            || path.StartsWithSegments("/_blazor", StringComparison.OrdinalIgnoreCase)
            || path.StartsWithSegments("/_framework", StringComparison.OrdinalIgnoreCase)
            || path.StartsWithSegments("/_content", StringComparison.OrdinalIgnoreCase)
            || (path.Value?.StartsWith("/_", StringComparison.OrdinalIgnoreCase) ?? false)
            || Path.HasExtension(path.Value);
        if (!allowed)
        {
            // The request ends here with an empty 404, and next is never called.
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        await next();
    }

    public static void OpenManagerBrowser(this Manager manager)
    {
        // Nothing happens unless OpenBrowser is explicitly true and a Url is set; a null manager
        // also returns here.
        if (manager?.OpenBrowser != true || string.IsNullOrEmpty(manager.Url))
        {
            return;
        }

        // TrimEnd removes every trailing slash, so the Url always has exactly one slash before
        // manage.
        var managerPageUrl = string.Concat(manager.Url.TrimEnd('/'), "/manage");
        using var currentIdentity = WindowsIdentity.GetCurrent();
        if (!currentIdentity.IsSystem)
        {
            Log.Information("以当前登录用户身份打开管理端浏览器");
            OpenBrowser(managerPageUrl);
            return;
        }

        // When running as SYSTEM, this tries to get the active logged-in user's token; if that
        // fails, the browser is opened as SYSTEM instead.
        if (!WinAPI_Interop.TryGetActiveUserToken(out SafeAccessTokenHandle? userToken, out var error)
            || userToken == null)
        {
            OpenBrowser(managerPageUrl);
            Log.Information("无法模拟当前登录用户身份打开管理端浏览器: {ErrorMessage}", error);
            return;
        }

        try
        {
            // The using block disposes the token after impersonation, whether it succeeds or
            // throws.
            using (userToken)
            {
                Log.Information("模拟当前登录用户身份打开管理端浏览器");
                WindowsIdentity.RunImpersonated(userToken, () => OpenBrowser(managerPageUrl));
            }
        }
        catch (Exception ex)
        {
            // If impersonation fails, the error is logged but no fallback launch is made.
            Log.Information(ex, "模拟当前登录用户身份打开管理端浏览器失败");
        }
    }

    /// <summary>
    /// 打开浏览器
    /// </summary>
    public static void OpenBrowser(string managerPageUrl)
    {
        // BrowserHelper.Open returns the exception instead of throwing; null means the launch went
        // ahead.
        var ex = BrowserHelper.Open(managerPageUrl);
        if (ex != null)
        {
            Log.Information(ex, "打开浏览器失败");
            ShowOpenBrowserWarning(managerPageUrl);
            return;
        }

        // This task is not awaited, so OpenBrowser returns at once; the task catches and logs its
        // own errors.
        CheckManagerPageOpenedAsync(managerPageUrl);
    }

    /// <summary>
    /// 标记管理端页面已经被浏览器打开。
    /// </summary>
    public static void MarkManagerPageOpened()
    {
        // Once set, the flag stays 1 for the rest of the process, so any later delayed check stays
        // silent.
        Interlocked.Exchange(ref _managerPageOpened, 1);
    }

    private static async Task CheckManagerPageOpenedAsync(string managerPageUrl)
    {
        try
        {
            // The page has 15 seconds to report in through MarkManagerPageOpened; otherwise the
            // warning appears.
            await Task.Delay(TimeSpan.FromSeconds(15));
            if (Volatile.Read(ref _managerPageOpened) == 1)
            {
                return;
            }

            ShowOpenBrowserWarning(managerPageUrl);
        }
        catch (Exception ex)
        {
            Log.Information(ex, "检查管理端页面打开状态失败");
        }
    }

    private static void ShowOpenBrowserWarning(string managerPageUrl)
    {
        // Interlocked.Exchange returns the previous value: the first caller sees 0 and shows the
        // dialog, and every later caller sees 1 and returns.
        if (Interlocked.Exchange(ref _openBrowserWarningShown, 1) != 0)
        {
            return;
        }

        // Shows a native warning with the localized message, the page URL, a localized title and a
        // copy button label.
        MessageBoxNativeX.ShowWarningWithLink(
            L.Text["系统管理服务已启动。\r\n如果浏览器已自动打开，请直接关闭此窗口。\r\n否则请复制网址手动在浏览器中访问。"],
            managerPageUrl,
            L.Text["系统管理"],
            L.Text["复制"]);
    }
}
