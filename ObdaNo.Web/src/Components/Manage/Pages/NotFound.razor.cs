/*
 * Renders the management not-found page at /manage/not-found inside ManageLayout, laid out like
 * the error page but with an info alert: a fixed 404 heading, a message, and an outlined button
 * back to /manage.
 */
using ObdaNo.Web.Components.Manage.Layout;
using ObdaNo.Web.Components.Manage.Shared;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObdaNo.Web.Components.Manage.Pages;

[Layout(typeof(ManageLayout))]
[Route("/manage/not-found")]
public class NotFound : ManageComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // The same L.Text key also fills the alert body, so the title and the message show the
            // same text.
            __builder2.AddContent(2, L.Text[@"未找到页面"]);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n\n");
        __builder.OpenElement(4, "section");
        __builder.AddAttribute(5, "class", @"mx-auto py-12");
        __builder.AddAttribute(6, "style", "max-width: 640px");
        __builder.OpenComponent<MAlert>(7);
        // Info alert type here, where the error page uses Error.
        __builder.AddComponentParameter(8, "Type", global::Masa.Blazor.AlertTypes.Info);
        __builder.AddComponentParameter(9, "Outlined", true);
        __builder.AddComponentParameter(10, "Prominent", true);
        __builder.AddAttribute(11, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // AddMarkupContent emits this HTML as is, unlike AddContent, which encodes text; it
            // suits only fixed strings such as this 404 heading.
            __builder2.AddMarkupContent(12, "<div class=\"text-h6\">404</div>\n        ");
            __builder2.OpenElement(13, "div");
            __builder2.AddAttribute(14, "class", @"mt-2");
            __builder2.AddContent(15, L.Text[@"未找到页面"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(16, "\n        ");
            // From here the button matches the error page's button, each sequence number one
            // higher because of the extra 404 markup frame, for example 17 here against 16 there.
            __builder2.OpenComponent<MButton>(17);
            __builder2.AddComponentParameter(18, "Class", @"mt-4 text-none");
            __builder2.AddComponentParameter(19, "Color", @"primary");
            __builder2.AddComponentParameter(20, "Outlined", true);
            __builder2.AddComponentParameter(21, "Href", @"/manage");
            __builder2.AddAttribute(22, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MIcon>(23);
                __builder3.AddComponentParameter(24, "Left", true);
                __builder3.AddAttribute(25, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(26, @"mdi-home-outline");
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(27, "\n            ");
                __builder3.AddContent(28, L.Text[@"返回"]);
            }));
            __builder2.CloseComponent();
        }));
        // Closes MAlert, then the section, in reverse order of opening.
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
