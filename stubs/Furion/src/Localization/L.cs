// Stand-in for Furion.Localization's L: L.Text is the localizer the container's IStringLocalizerFactory hands out
// (the one shared JsonStringLocalizer after AddJsonLocalization); before a container exists, a JsonStringLocalizer
// over Resources/. It looks up CultureInfo.CurrentUICulture at every call.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using My.Extensions.Localization.Json;

namespace Furion.Localization;

public static class L
{
    private static IStringLocalizer? _text;
    private static IServiceProvider? _from;
    private static JsonStringLocalizer? _fallback;

    public static IStringLocalizer Text
    {
        get
        {
            var services = App.RootServices;
            if (services == null)
            {
                return _fallback ??= new JsonStringLocalizer("Resources");
            }
            if (_text == null || !ReferenceEquals(_from, services))
            {
                var factory = services.GetService<IStringLocalizerFactory>();
                _text = factory?.Create(typeof(L)) ?? (_fallback ??= new JsonStringLocalizer("Resources"));
                _from = services;
            }
            return _text;
        }
    }
}
