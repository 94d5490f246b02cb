/*
 * Gives management components a loading flag, an injected NavigationManager, and the culture name
 * cascaded under "CultureName".
 */
using Microsoft.AspNetCore.Components;

namespace ObdaNo.Web.Components.Manage.Shared;

public abstract class ManageComponentBase : ComponentBase
{
    /// <summary>页面加载指示器</summary>
    public bool IsLoading { get; set; }

    [Inject]
    public required NavigationManager Navigation { get; set; }

    [CascadingParameter(Name = "CultureName")]
    protected string Culture { get; set; }
}
