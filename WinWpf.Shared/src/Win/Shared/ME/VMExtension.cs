/*
 * Window-level counterpart of the user-control extension. It resolves the given Type from the Ioc
 * container, requires it to be a ViewModelBase, and links it to the root ViewBase through a weak
 * reference before returning it. A missing root or a root of another type throws before anything
 * is resolved.
 */
using System.Data;
using System.Windows.Markup;
using System.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;

namespace Win.Shared.ME
{
    public class VMExtension(Type type) : MarkupExtension
    {
        [ConstructorArgument("Type")]
        public Type Type { get; set; } = type;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ViewBase? ss = null;
            if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootObjectProvider)
            {
                if (rootObjectProvider.RootObject is ViewBase targetObject)
                {
                    ss = targetObject;
                }
            }
            _ = ss ?? throw new NoNullAllowedException();

            // Type must be registered in the container; otherwise GetService returns null and the
            // check below throws.
            var service = Ioc.Default.GetService(Type);
            if (service is not ViewModelBase viewModelBase)
            {
                throw new NoNullAllowedException($"Type must be BaseViewModel, Please check your input object type.");
            }
            // A weak back-reference lets the view model reach its window without keeping the
            // window alive.
            viewModelBase.WeakReferenceView = new WeakReference<ViewBase>(ss);
            return viewModelBase;
        }
    }
}
