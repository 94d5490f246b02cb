/*
 * Markup extension for a UserControlViewBase's XAML that resolves a view model of the given Type
 * from the Ioc container. It gives the view model a weak reference back to the root control and
 * returns it. It throws when the root is not a UserControlViewBase, or when the resolved object is
 * not a UserControlViewModelBase.
 */
using System.Data;
using System.Windows.Markup;
using System.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;

namespace Win.Shared.ME
{
    public class UVMExtension(Type type) : MarkupExtension
    {
        [ConstructorArgument("Type")]
        public Type Type { get; set; } = type;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            UserControlViewBase? ss = null;
            if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootObjectProvider)
            {
                if (rootObjectProvider.RootObject is UserControlViewBase targetObject)
                {
                    ss = targetObject;
                }
            }
            // This is reached both when no root provider is available and when the root is some
            // other type.
            _ = ss ?? throw new NoNullAllowedException();

            // An unregistered type yields null, which also fails the type check below.
            var service = Ioc.Default.GetService(Type);
            if (service is not UserControlViewModelBase viewModelBase)
            {
                throw new NoNullAllowedException($"Type must be UserViewModel, Please check your input object type.");
            }
            // The weak reference gives the view model access to its control without keeping the
            // control alive.
            viewModelBase.WeakReferenceView = new WeakReference<UserControlViewBase>(ss);
            return viewModelBase;
        }
    }
}
