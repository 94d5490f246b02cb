/*
 * Routes management URLs with the built-in Router over the program's assembly and sends unmatched
 * URLs to the NotFound page. A matched page is rendered with ManageLayout as its default layout
 * only if its type's namespace lies under the ManageApp namespace. Any other matched page in the
 * same assembly gets NotFound inside ManageLayout instead, so this router can't reach it.
 */
using ObdaNo.Web.Components.Manage.Layout;
using ObdaNo.Web.Components.Manage.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using System.Reflection;
using RouteData = Microsoft.AspNetCore.Components.RouteData;

namespace ObdaNo.Web.Components.Manage;

public class ManageRoutes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Router>(0);
        __builder.AddComponentParameter(1, "AppAssembly", (object) typeof (Program).Assembly);
        __builder.AddComponentParameter(2, "NotFoundPage", typeof (NotFound));
        __builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)((RouteData routeData) => (RenderFragment)(__builder2 =>
        {
            // routeData.PageType is the component that matched the URL, and the namespace test
            // decides between rendering it and showing NotFound.
            if (ManageRoutes.IsManagePage(routeData.PageType))
            {
                __builder2.OpenComponent<RouteView>(4);
                __builder2.AddComponentParameter(5, "RouteData", (object) routeData);
                __builder2.AddComponentParameter(6, "DefaultLayout", typeof (ManageLayout));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(7, "\n            ");
                __builder2.OpenComponent<FocusOnNavigate>(8);
                __builder2.AddComponentParameter(9, "RouteData", (object) routeData);
                // After each navigation this moves focus to the first h1 element on the new page.
                __builder2.AddComponentParameter(10, "Selector", (object) "h1");
                __builder2.CloseComponent();
            }
            else
            {
                // Pages outside the management namespace keep the management layout but show
                // NotFound in place of their own content.
                __builder2.OpenComponent<LayoutView>(11);
                __builder2.AddComponentParameter(12, "Layout", typeof (ManageLayout));
                __builder2.AddAttribute(13, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<NotFound>(14);
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }
        })));
        __builder.CloseComponent();
    }

    /// <summary>
    /// This is a plain ordinal prefix test. For example, ObdaNo.Web.Components.Manage.Pages starts
    /// with ObdaNo.Web.Components.Manage and returns true. A type with no namespace returns false
    /// through the ?? operator.
    /// </summary>
    private static bool IsManagePage(Type pageType)
    {
        return pageType.Namespace?.StartsWith(typeof(ManageApp).Namespace!, StringComparison.Ordinal) ?? false;
    }
}
