using System.Globalization;
using System.Threading;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 界面语言
    /// </summary>
    public static class CultureInfoHelper
    {
        /// <summary>
        /// 把当前线程和新线程的区域/界面语言改为 langCode
        /// </summary>
        public static CultureInfo ChangeCulture(string langCode)
        {
            var culture = CultureInfo.GetCultureInfo(langCode);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            return culture;
        }
    }
}
