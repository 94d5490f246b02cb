/*
 * Looks up localized strings: the indexer passes the shared static LanguageCode, the key and any
 * format args to LanguageHelper.GetLangX.
 */
using Infrastructure.Shared.Helpers;

namespace ObdaNo.Web.Components.Manage.Shared;

public class L
{
    public static string LanguageCode { get; set; }
    public static L Text { get; set; } = new L();

    public string this[string key, params object[] args] => LanguageHelper.GetLangX(LanguageCode, key, args);
}
