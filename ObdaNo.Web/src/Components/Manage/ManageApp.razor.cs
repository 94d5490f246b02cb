/*
 * Produces the whole HTML page for the management app. The head links the stylesheets, renders
 * HeadOutlet interactively on the server and adds the MSsrThemeProvider. The body hosts
 * ManageRoutes as an interactive server component with prerendering turned off. It then loads the
 * Blazor script without starting it, starts Blazor with custom reconnection settings, and loads
 * the remaining scripts. Every asset path is resolved through Assets. AddStylesheet and AddScript
 * use consecutive sequence numbers, so each call site skips ahead by the count the helper uses.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObdaNo.Web.Components.Manage;

public class ManageApp : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        __builder.OpenElement(1, "html");
        __builder.AddAttribute(2, "lang", "zh-CN");

        __builder.OpenElement(3, "head");
        __builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\n    <base href=\"/\">\n    ");
        // AddStylesheet uses sequence, sequence+1 and sequence+2, so this call takes 5, 6 and 7
        // and the next literal is 8; changing the helper's attribute count means renumbering every
        // later call.
        AddStylesheet(__builder, 5, "_content/Masa.Blazor/css/masa-blazor.min.css");
        __builder.AddMarkupContent(8, "\n    ");
        AddStylesheet(__builder, 9, "css/app.css");
        __builder.AddMarkupContent(12, "\n    ");
        AddStylesheet(__builder, 13, "eWeb.styles.css");
        __builder.AddMarkupContent(16, "\n    ");
        AddStylesheet(__builder, 17, "css/materialdesignicons.min.css");
        __builder.AddMarkupContent(20, "\n    <link rel=\"icon\" type=\"image/png\" href=\"favicon.png\">\n    ");
        __builder.OpenComponent<HeadOutlet>(21);
        __builder.AddComponentRenderMode(RenderMode.InteractiveServer);
        __builder.CloseComponent();
        __builder.AddMarkupContent(22, "\n    ");
        __builder.OpenComponent<MSsrThemeProvider>(23);
        __builder.CloseComponent();
        __builder.CloseElement();

        __builder.AddMarkupContent(24, "\n\n");
        __builder.OpenElement(25, "body");
        __builder.OpenComponent<ManageRoutes>(26);
        // Passing false turns prerendering off, so the router renders only after the interactive
        // circuit connects.
        __builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
        __builder.CloseComponent();
        __builder.AddMarkupContent(27, "\n    ");
        __builder.OpenElement(28, "script");
        __builder.AddAttribute(29, "src", Assets["_framework/blazor.web.js"]);
        // Autostart is off so that the inline script below can call Blazor.start itself; that
        // script must come after this tag, because Blazor is not defined until blazor.web.js has
        // loaded.
        __builder.AddAttribute(30, "autostart", "false");
        __builder.CloseElement();
        __builder.AddMarkupContent(31, "\n    ");
        __builder.AddMarkupContent(32, "<script>\n        Blazor.start({\n            circuit: {\n                reconnectionOptions: {\n                    maxRetries: 10000\n                }\n            }\n        });\n    </script>\n    ");
        // AddScript takes two numbers, 33 and 34 here, which is why the next markup uses 35.
        AddScript(__builder, 33, "_content/Masa.Blazor/js/masa-blazor.js");
        __builder.AddMarkupContent(35, "\n    ");
        AddScript(__builder, 36, "js/manager.js");
        __builder.CloseElement();

        __builder.CloseElement();
    }

    /// <summary>
    /// Emits a stylesheet link with three sequence numbers starting at sequence; the href is the
    /// fingerprinted path Assets returns for the given asset name.
    /// </summary>
    private void AddStylesheet(RenderTreeBuilder builder, int sequence, string asset)
    {
        builder.OpenElement(sequence, "link");
        builder.AddAttribute(sequence + 1, "rel", "stylesheet");
        builder.AddAttribute(sequence + 2, "href", Assets[asset]);
        builder.CloseElement();
    }

    /// <summary>
    /// Emits a script tag with two sequence numbers starting at sequence, with src taken from
    /// Assets.
    /// </summary>
    private void AddScript(RenderTreeBuilder builder, int sequence, string asset)
    {
        builder.OpenElement(sequence, "script");
        builder.AddAttribute(sequence + 1, "src", Assets[asset]);
        builder.CloseElement();
    }
}
