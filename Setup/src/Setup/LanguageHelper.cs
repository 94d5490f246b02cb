/*
 * Finds, caches and lists the per-culture string tables kept in Lang.<code>.json files under the
 * Setup folder beside the executable. LoadLang checks the inherited Langs cache before reading any
 * file, and it loads a file through ConfigHelper. CurrentLang reloads the table for
 * CurrentLangName on every access. GetLang reads that table and falls back to the key itself.
 * GetCultures builds the language list from the same file names.
 */
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using System.Globalization;

namespace Setup
{
    public class LanguageHelper : Infrastructure.Shared.Helpers.LanguageHelper
    {
        /// <summary>
        /// Returns an empty dictionary when the Setup folder or a matching file is missing; empty
        /// results are never stored in Langs, so a later call scans the disk again.
        /// </summary>
        public static Dictionary<string, string> LoadLang(string langCode)
        {
            if (Langs.TryGetValue(langCode, out var @dict))
            {
                return @dict;
            }

            var setupDirectory = Path.Combine(AppContext.BaseDirectory, "Setup");

            if (!Directory.Exists(setupDirectory))
            {
                return [];
            }

            // Subfolders are searched too, and when several files share the name only the first
            // one returned is used.
            var langFiles = Directory.GetFiles(setupDirectory, $"Lang.{langCode}.json", SearchOption.AllDirectories);

            if (langFiles.Length == 0)
            {
                return [];
            }

            var langFile = langFiles.First();

            if (!File.Exists(langFile))
            {
                return [];
            }

            dict = new ConfigHelper(langFile).ConfigurationRoot;
            // GetOrAdd keeps any entry already stored for langCode, so a table added by a
            // concurrent call wins over the one just read.
            return Langs.GetOrAdd(langCode, dict);
        }

        public static Dictionary<string, string> CurrentLang => LoadLang(CurrentLangName);

        /// <summary>
        /// A missing key is returned as the text itself, so GetLang("x{0}", 5) with no entry yields
        /// "x5"; with arguments the text goes through string.Format, so literal braces must be
        /// doubled.
        /// </summary>
        public static string GetLang(string key, params object[] objects)
        {
            if (CurrentLang.TryGetValue(key, out var @value))
            {
                return objects.Length != 0 ? string.Format(@value, objects) : @value;
            }
            return objects.Length != 0 ? string.Format(@key, objects) : key;
        }

        public static List<LanguageModel> GetCultures()
        {
            List<LanguageModel> cultureCodes = [];
            var setupDirectory = Path.Combine(AppContext.BaseDirectory, "Setup");

            if (!Directory.Exists(setupDirectory))
            {
                return cultureCodes;
            }

            foreach (var file in Directory.GetFiles(setupDirectory, "Lang.*.json", SearchOption.AllDirectories))
            {
                // "Lang.fr-FR.json" becomes "fr-FR"; both Replace calls remove every occurrence,
                // ignoring case.
                var fileName = Path.GetFileName(file).Replace("Lang.", "", StringComparison.OrdinalIgnoreCase).Replace(".json", "", StringComparison.OrdinalIgnoreCase);
                if (fileName.Equals("zh-CHS", StringComparison.OrdinalIgnoreCase) || fileName.Equals("zh-CHT", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try
                {
                    // A name CultureInfo rejects throws CultureNotFoundException, and the catch
                    // below skips it.
                    var culture = new CultureInfo(fileName);
                    cultureCodes.Add(new LanguageModel(culture.Name, culture.NativeName));
                }
                catch (CultureNotFoundException)
                {
                    // Handle unknown culture codes gracefully
                }
            }
            return cultureCodes;
        }
    }
}
