// Stand-in for My.Extensions.Localization.Json: the options of the JSON localizer.
namespace My.Extensions.Localization.Json;

public class JsonLocalizationOptions
{
    /// <summary>Folder of the Lang.{culture}.json files, relative to the program's folder.</summary>
    public string ResourcesPath { get; set; } = "Resources";
}
