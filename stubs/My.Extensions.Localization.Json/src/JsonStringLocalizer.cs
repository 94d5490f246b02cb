// Stand-in for My.Extensions.Localization.Json: a string localizer reading flat JSON files
// {ResourcesPath}/Lang.{culture}.json beside the program (ordinal keys, comments and trailing commas allowed).
// The culture is CultureInfo.CurrentUICulture at each lookup; a missing key or file gives the key itself.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Localization;

namespace My.Extensions.Localization.Json;

public class JsonStringLocalizer : IStringLocalizer
{
    private readonly string _folder;
    private readonly ConcurrentDictionary<string, IReadOnlyDictionary<string, string>> _cultures = new(StringComparer.OrdinalIgnoreCase);

    public JsonStringLocalizer(string resourcesPath)
    {
        _folder = Path.Combine(AppContext.BaseDirectory, resourcesPath ?? "");
    }

    public LocalizedString this[string name]
    {
        get
        {
            var value = Find(name, CultureInfo.CurrentUICulture);
            return new LocalizedString(name, value ?? name, value == null, SearchedLocation(CultureInfo.CurrentUICulture));
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var text = this[name];
            string value;
            try
            {
                value = string.Format(CultureInfo.CurrentCulture, text.Value, arguments ?? []);
            }
            catch (FormatException)
            {
                value = text.Value;
            }
            return new LocalizedString(name, value, text.ResourceNotFound, text.SearchedLocation);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        var culture = CultureInfo.CurrentUICulture;
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var c in Chain(culture, includeParentCultures))
        {
            foreach (var pair in Load(c.Name))
            {
                if (seen.Add(pair.Key))
                {
                    yield return new LocalizedString(pair.Key, pair.Value, false, SearchedLocation(c));
                }
            }
        }
    }

    /// <summary>Drops the cached text of a culture so the next lookup reads its file again.</summary>
    public void ReloadResource(string cultureName)
    {
        _cultures.TryRemove(cultureName ?? "", out _);
    }

    private string? Find(string name, CultureInfo culture)
    {
        if (name == null)
        {
            return null;
        }
        foreach (var c in Chain(culture, true))
        {
            if (Load(c.Name).TryGetValue(name, out var value))
            {
                return value;
            }
        }
        return null;
    }

    private static IEnumerable<CultureInfo> Chain(CultureInfo culture, bool withParents)
    {
        for (var c = culture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
        {
            yield return c;
            if (!withParents)
            {
                yield break;
            }
        }
    }

    private string SearchedLocation(CultureInfo culture) => Path.Combine(_folder, $"Lang.{culture.Name}.json");

    private IReadOnlyDictionary<string, string> Load(string cultureName) => _cultures.GetOrAdd(cultureName, name =>
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        var file = Path.Combine(_folder, $"Lang.{name}.json");
        if (!File.Exists(file))
        {
            return result;
        }
        var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        using var doc = JsonDocument.Parse(File.ReadAllText(file), options);
        foreach (var property in doc.RootElement.EnumerateObject())
        {
            result[property.Name] = property.Value.ValueKind == JsonValueKind.String
                ? property.Value.GetString() ?? ""
                : property.Value.ToString();
        }
        return result;
    });
}
