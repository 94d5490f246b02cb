// Stand-in for the Masa.Blazor components the eWeb pages use, rendered as plain HTML elements with "m-*" classes
// (styled by wwwroot/css/masa-blazor.min.css); MApp hosts the snackbars and confirm dialogs of IPopupService.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

/// <summary>Writes the theme variables of the server-side rendered page (nothing to write here).</summary>
public class MSsrThemeProvider : ComponentBase
{
}

public class MApp : ComponentBase, IDisposable
{
    [Inject] public required PopupService Popup { get; set; }

    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void OnInitialized() => Popup.Changed += OnChanged;

    private void OnChanged() => _ = InvokeAsync(StateHasChanged);

    public void Dispose() => Popup.Changed -= OnChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-application");
        builder.AddContent(2, ChildContent);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-snackbars");
        foreach (var snackbar in Popup.Snackbars)
        {
            builder.OpenElement(5, "div");
            builder.SetKey(snackbar);
            builder.AddAttribute(6, "class", $"m-snackbar m-alert--{snackbar.Type.ToString().ToLowerInvariant()}");
            builder.AddAttribute(7, "role", "status");
            builder.AddContent(8, snackbar.Content);
            if (snackbar.Closeable)
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "type", "button");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Popup.Close(snackbar)));
                builder.AddContent(12, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        if (Popup.Confirm is { Options: var options })
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", $"m-dialog m-alert--{options.Type.ToString().ToLowerInvariant()}");
            builder.AddAttribute(15, "role", "dialog");
            builder.OpenElement(16, "h2");
            builder.AddContent(17, options.Title);
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", options.ContentStyle);
            builder.AddContent(20, options.Content);
            builder.CloseElement();
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "type", "button");
            builder.AddAttribute(23, "class", "m-dialog__cancel");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Popup.Answer(false)));
            builder.AddContent(25, options.CancelText ?? "Cancel");
            builder.CloseElement();
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "type", "button");
            builder.AddAttribute(28, "class", "m-dialog__ok");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Popup.Answer(true)));
            builder.AddContent(30, options.OkText ?? "OK");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

public class MOverlay : ComponentBase
{
    [Parameter] public bool Value { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public StringNumber? Opacity { get; set; }
    [Parameter] public int? ZIndex { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Value)
        {
            return;
        }
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-overlay");
        builder.AddAttribute(2, "style", $"position:fixed;inset:0;display:flex;align-items:center;justify-content:center;z-index:{ZIndex ?? 5}");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", $"position:absolute;inset:0;background:{Color ?? "black"};opacity:{Opacity?.ToString() ?? "0.46"}");
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "position:relative");
        builder.AddContent(7, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class MProgressCircular : ComponentBase
{
    [Parameter] public StringNumber? Size { get; set; }
    [Parameter] public StringNumber? Width { get; set; }
    [Parameter] public bool Indeterminate { get; set; }
    [Parameter] public string? Color { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", $"m-progress-circular {Color}" + (Indeterminate ? " m-progress-circular--indeterminate" : ""));
        builder.AddAttribute(2, "role", "progressbar");
        builder.AddAttribute(3, "style", $"width:{Size ?? 32}px;height:{Size ?? 32}px;border-width:{Width ?? 4}px");
        builder.CloseElement();
    }
}

public class MAlert : ComponentBase
{
    [Parameter] public AlertTypes Type { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public bool Prominent { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"m-alert m-alert--{Type.ToString().ToLowerInvariant()}" + (Outlined ? " m-alert--outlined" : "") + (Prominent ? " m-alert--prominent" : ""));
        builder.AddAttribute(2, "role", "alert");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}

public class MButton : ComponentBase
{
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public string? Href { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Href == null ? "button" : "a");
        builder.AddAttribute(1, "class", $"m-btn {Color} {Class}" + (Outlined ? " m-btn--outlined" : ""));
        builder.AddAttribute(2, Href == null ? "type" : "href", Href ?? "button");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}

/// <summary>The child text names the icon (e.g. "mdi-home-outline").</summary>
public class MIcon : ComponentBase
{
    [Parameter] public bool Left { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var text = new RenderTreeBuilder();
        ChildContent?.Invoke(text);
        var frames = text.GetFrames();
        var name = string.Concat(frames.Array.Take(frames.Count).Where(f => f.FrameType == RenderTreeFrameType.Text).Select(f => f.TextContent)).Trim();
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", $"m-icon mdi {name}" + (Left ? " m-icon--left" : ""));
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.CloseElement();
    }
}

public abstract class MInputBase<TValue> : ComponentBase
{
    [Parameter] public bool Dense { get; set; }
    [Parameter] public StringBoolean? HideDetails { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

    protected Task SetAsync(object? value)
    {
        BindConverter.TryConvertTo<TValue>(value, null, out var converted);
        Value = converted;
        return ValueChanged.InvokeAsync(converted);
    }
}

public class MTextField<TValue> : MInputBase<TValue>
{
    [Parameter] public string? Label { get; set; }
    [Parameter] public string? PrependInnerIcon { get; set; }
    [Parameter] public string? AppendIcon { get; set; }
    [Parameter] public string? Type { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnAppendClick { get; set; }
    [Parameter] public bool Outlined { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "m-text-field" + (Outlined ? " m-text-field--outlined" : ""));
        if (PrependInnerIcon != null)
        {
            builder.OpenElement(2, "i");
            builder.AddAttribute(3, "class", $"mdi {PrependInnerIcon}");
            builder.CloseElement();
        }
        builder.OpenElement(4, "span");
        builder.AddContent(5, Label);
        builder.CloseElement();
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", Type ?? "text");
        builder.AddAttribute(8, "disabled", Disabled);
        builder.AddAttribute(9, "value", BindConverter.FormatValue(Value?.ToString()));
        builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetAsync(e.Value)));
        builder.CloseElement();
        if (AppendIcon != null)
        {
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "class", $"mdi {AppendIcon}");
            builder.AddAttribute(14, "onclick", OnAppendClick);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

public class MSwitch<TValue> : MInputBase<TValue>
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Inset { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "checkbox");
        builder.AddAttribute(2, "class", $"m-switch {Color}");
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddAttribute(4, "checked", Value is true);
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetAsync(e.Value)));
        builder.CloseElement();
    }
}
