/*
 * Looks up translated text in per-language JSON resource files named Lang.{code}.json under the
 * Resources folder, and lists or matches the languages available there. LoadLang reads a file once
 * and caches its key/value map in the shared Langs dictionary. CurrentLang and GetLang go through
 * that cache for the current UI culture, while GetLangX takes the language name explicitly. When a
 * key has no entry, the key itself is used as the text. The extension methods add a translation
 * call on strings and the parsing of "|"-separated error messages.
 */
using Infrastructure.Shared.Models;
using System.Collections.Concurrent;
using System.Globalization;
using Z.ExtensionMethods.VB;

namespace Infrastructure.Shared.Helpers
{
    public class LanguageHelper
    {
        /// <summary>
        /// Process-wide cache keyed by language code, safe for concurrent lookups and additions.
        /// </summary>
        public static ConcurrentDictionary<string, Dictionary<string, string>> Langs { get; } = [];

        /// <summary>
        /// 加载语言包文件
        /// </summary>
        /// <param name="langCode"></param>
        /// <returns></returns>
        public static Dictionary<string, string> LoadLang(string langCode)
        {
            if (Langs.TryGetValue(langCode, out Dictionary<string, string>? value))
                return value;
            var langFile = Path.Combine(AppContext.BaseDirectory, "Resources", $"Lang.{langCode}.json");
            // A missing file returns a new empty map that is not cached, so the file check is
            // repeated on every later call for that code.
            if (!File.Exists(langFile))
                return [];

            ConfigHelper configHelper = new(langFile);
            value = configHelper.ConfigurationRoot;
            // If another thread cached the same code in the meantime, its map wins and the one
            // just read is discarded.
            return Langs.GetOrAdd(langCode, value);
        }

        public static Dictionary<string, string> CurrentLang => LoadLang(CurrentLangName);

        /// <summary>
        /// A process-wide default UI culture, when set, takes precedence over the calling thread's
        /// UI culture.
        /// </summary>
        public static string CurrentLangName => CultureInfo.DefaultThreadCurrentUICulture?.Name ?? CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// 获取语言包给定关键词的翻译内容。
        /// <para>可参考<see cref="Infrastructure.Shared.Models.ResultModel.Create(object?, ResultCode, string, object[])"/>方法</para>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static string GetLang(string key, params object[] objects)
        {
            if (CurrentLang.TryGetValue(key, out string? value))
            {
                if (objects.Length == 0)
                    return value;
                // Formatting is done only when arguments are given, so text containing literal
                // braces is returned unchanged when called without arguments.
                return string.Format(value, objects);
            }
            if (objects.Length == 0)
                return key;
            return string.Format(key, objects);
        }

        public static string GetLangX(string langName, string key, params object[] objects)
        {
            // With no language name, no file is consulted and the key itself is formatted and
            // returned.
            if (string.IsNullOrEmpty(langName))
            {
                if (objects.Length == 0)
                    return key;
                return string.Format(key, objects);
            }
            if (LoadLang(langName).TryGetValue(key, out string? value))
            {
                if (objects.Length == 0)
                    return value;
                return string.Format(value, objects);
            }
            if (objects.Length == 0)
                return key;
            return string.Format(key, objects);
        }

        /// <summary>
        /// 获取所有可用的语言
        /// </summary>
        /// <returns></returns>
        public static List<LanguageModel> GetCultures()
        {
            // 获取V2版本结果
            return GetCulturesV2();
        }


        /// <summary>
        /// 获取所有可用的语言
        /// </summary>
        /// <returns></returns>
        public static List<LanguageModel> GetCulturesV2()
        {
            // V2版本

            // 定义集合
            List<LanguageModel> results = [];
            // 定义资源文件所在文件夹
            string resDirectory = Path.Combine(AppContext.BaseDirectory, "Resources");
            // 判断文件夹不存在直接返回
            if (!Directory.Exists(resDirectory))
                return results;
            // 实例化文件夹
            DirectoryInfo di = new(resDirectory);
            // 遍历文件夹下面的资源文件
            foreach (FileInfo fi in di.GetFiles("Lang.*.json"))
            {
                // Strips the prefix and extension from the file name, so "Lang.en-US.json" gives
                // "en-US".
                string name = fi.Name.Replace("Lang.", "", StringComparison.OrdinalIgnoreCase).Replace(".json", "", StringComparison.OrdinalIgnoreCase);
                if (name.Equals("zh-CHS", StringComparison.OrdinalIgnoreCase) || name.Equals("zh-CHT", StringComparison.OrdinalIgnoreCase))
                    continue;

                try
                {
                    // Names that are not valid cultures throw CultureNotFoundException, which is
                    // caught below, so such files are left out of the list.
                    CultureInfo ci = new(name);
                    results.Add(new LanguageModel(ci.Name, ci.NativeName));

                }
                catch (CultureNotFoundException) { }
            }
            return results;
        }

        public static LanguageModel? GetMatchUICulture(List<LanguageModel> languages)
        {
            foreach (var language in languages)
            {
                // Walks the UI culture up its parent chain and stops at the invariant culture,
                // whose name is empty.
                for (var currentCi = CultureInfo.CurrentUICulture; currentCi.Name.IsNotNullOrEmpty(); currentCi = currentCi.Parent)
                {
                    for (var languageCi = CultureInfo.GetCultureInfo(language.Name); languageCi.Name.IsNotNullOrEmpty(); languageCi = languageCi.Parent)
                    {
                        // Matches when either name contains the other, ignoring case. For example,
                        // for UI culture zh-CN and language zh-Hans, the parent chain reaches
                        // "zh", and "zh-CN" contains "zh". Languages are tried in list order, so
                        // the first one with any overlap is returned.
                        if (currentCi.Name.Contains(languageCi.Name, StringComparison.OrdinalIgnoreCase) || languageCi.Name.Contains(currentCi.Name, StringComparison.OrdinalIgnoreCase))
                            return language;
                    }
                }
            }
            // Reached when no language shares a culture name with the UI culture or its parents.
            return null;
        }
    }

    public static class LanguageHelperExtension
    {
        /// <summary>
        /// 获取给定关键词的翻译内容
        /// </summary>
        /// <param name="key"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static string Translate(this string key, params object[] objects)
        {
            // Unlike GetLang, this formats even when no arguments are passed, so braces in the
            // text must be valid format items or escaped.
            if (LanguageHelper.CurrentLang.TryGetValue(key, out string? value))
                return string.Format(value, objects);
            return string.Format(key, objects);
        }

        public static string TranslateError(this string errorMsg)
        {
            if (string.IsNullOrEmpty(errorMsg))
                return string.Empty;
            // Expects the form "prefix|code|text|arg1|arg2…". For example, "E|1001|Missing
            // {0}|name" gives code "1001", text "Missing {0}" and the argument "name", and with no
            // translation the result is "Missing name[1001]".
            var errors = errorMsg.Split("|");
            // Fewer than three parts means the message has no code and text, so it is returned as
            // it is.
            if (errors.Length < 3)
                return errorMsg;
            var errorCode = errors[1];
            var valueStr = errors[2];
            // With exactly three parts this range is empty, and the text is then formatted with no
            // arguments.
            var values = errors[3..];
            return valueStr.Translate(values) + "[" + errorCode + "]";
        }
    }
}
