/*
 * Base view model that resolves the shared style service from the default IoC container once per
 * instance. It also fills a TabItem's empty content the first time the tab is selected, using a
 * view type named after the tab.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
namespace ObdaNo.Shared.ViewModels.Base;

public abstract partial class ViewModelBase : WinWpf.Shared.ViewModels.Base.ViewModelBase
{

    [AllowNull]
    [MaybeNull]
    SystemStyleService? _SystemStyleService;
    public SystemStyleService SystemStyleService
    {
        get
        {
            _SystemStyleService ??= Ioc.Default.GetRequiredService<SystemStyleService>();
            return _SystemStyleService;
        }
    }
    protected ViewModelBase() : base()
    {
    }


    [ObservableProperty]
    object? _selectedTabItem;


    string? _viewNamespace;


    partial void OnSelectedTabItemChanged(object? value)
    {
        if (value == null) return;
        if (value is not System.Windows.Controls.TabItem tabItem) return;
        // A tab that already has content is skipped, so each tab's view is built only once.
        if (tabItem.Content != null) return;
        if (_viewNamespace == null) _viewNamespace = View.GetType().Namespace;
        // The type name is the view's namespace plus the tab name, for example "A.Views" and tab
        // "SettingsView" give "A.Views.SettingsView". If the name does not resolve, the tab stays
        // empty.
        var tabType = Type.GetType(_viewNamespace + "." + tabItem.Name);
        if(tabType == null) return;
        tabItem.Content = Ioc.Default.GetRequiredService(tabType);
    }
}
