/*
 * Renders the management error page at /manage/error inside ManageLayout. It sets the page title,
 * then shows a prominent outlined error alert holding a heading and an outlined button that links
 * back to /manage. All visible text except the icon name goes through L.Text by key.
 */
using ObdaNo.Web.Components.Manage.Layout;
using ObdaNo.Web.Components.Manage.Shared;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObdaNo.Web.Components.Manage.Pages;

[Layout(typeof(ManageLayout))]
[Route("/manage/error")]
public class Error : ManageComponentBase
{
    /// <summary>
    /// Sequence numbers are fixed literals that rise in source order, and the renderer diffs frames
    /// by them, so edits must keep each one unique and constant.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        // The title text is passed as a ChildContent fragment, built by a nested builder that
        // continues the same numbering.
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(2, L.Text[@"系统管理错误"]);
        }));
        // Every Open has a matching Close in reverse order; an unbalanced pair breaks the render
        // tree.
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n\n");
        __builder.OpenElement(4, "section");
        __builder.AddAttribute(5, "class", @"mx-auto py-12");
        __builder.AddAttribute(6, "style", "max-width: 640px");
        __builder.OpenComponent<MAlert>(7);
        __builder.AddComponentParameter(8, "Type", global::Masa.Blazor.AlertTypes.Error);
        __builder.AddComponentParameter(9, "Outlined", true);
        __builder.AddComponentParameter(10, "Prominent", true);
        __builder.AddAttribute(11, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(12, "div");
            __builder2.AddAttribute(13, "class", @"text-h6");
            __builder2.AddContent(14, L.Text[@"系统管理发生错误"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(15, "\n        ");
            __builder2.OpenComponent<MButton>(16);
            __builder2.AddComponentParameter(17, "Class", @"mt-4 text-none");
            __builder2.AddComponentParameter(18, "Color", @"primary");
            __builder2.AddComponentParameter(19, "Outlined", true);
            // Href turns the button into a link to the management home page.
            __builder2.AddComponentParameter(20, "Href", @"/manage");
            __builder2.AddAttribute(21, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MIcon>(22);
                __builder3.AddComponentParameter(23, "Left", true);
                __builder3.AddAttribute(24, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // The icon's content is the icon name string, so it is not passed through
                    // L.Text.
                    __builder4.AddContent(25, @"mdi-home-outline");
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(26, "\n            ");
                __builder3.AddContent(27, L.Text[@"返回"]);
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
