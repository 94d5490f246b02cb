// Stand-in for My.Extensions.Localization.Json: the factory hands out one shared JsonStringLocalizer
// (all resources live in Lang.{culture}.json, whatever the requesting type).
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace My.Extensions.Localization.Json;

public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly JsonStringLocalizer _localizer;

    public JsonStringLocalizerFactory(IOptions<JsonLocalizationOptions> options)
    {
        _localizer = new JsonStringLocalizer(options.Value.ResourcesPath);
    }

    public IStringLocalizer Create(Type resourceSource) => _localizer;

    public IStringLocalizer Create(string baseName, string location) => _localizer;
}
