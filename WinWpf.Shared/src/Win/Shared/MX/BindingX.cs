/*
 * Markup extension that binds a path against the root view's ViewModel instead of the element's
 * DataContext. The source is fixed when the XAML loads, from the root object, which must be a
 * ViewBase or a UserControlViewBase. Any other root, or a root whose ViewModel is null, throws.
 * The default mode is two-way, but command paths are forced to one-way.
 */
using System.Data;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;
using WinWpf.Shared.Views.Base;

namespace Win.Shared.MX
{
    public class BindingX : MarkupExtension
    {
        private readonly BindingMode _mode;
        private readonly string _path;

        public object? DesignValue { get; set; }

        public BindingX(string path)
            : this(path, BindingMode.TwoWay)
        {
        }

        public BindingX(string path, BindingMode mode)
        {
            _mode = mode;
            _path = path;
            // The match ignores case; for example, "SaveCommand" or "savecommand" becomes OneWay
            // even if TwoWay was passed.
            if (_path.EndsWith("Command", StringComparison.OrdinalIgnoreCase))
                _mode = BindingMode.OneWay;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IRootObjectProvider)) is not IRootObjectProvider rootObjectProvider)
            {
                throw new NoNullAllowedException();
            }
            // The null-forgiving operator only silences the compiler; a null ViewModel still
            // reaches the null check below.
            object? context = rootObjectProvider.RootObject switch
            {
                ViewBase baseWindow => baseWindow.ViewModel!,
                UserControlViewBase userControlView => userControlView.ViewModel!,
                _ => null,
            };
            if (context == null)
            {
                throw new NoNullAllowedException();
            }
            var binding = new Binding(_path)
            {
                Source = context,
                Mode = _mode,
            };
            // Delegating to Binding.ProvideValue lets WPF build the result for the actual target
            // property.
            return binding.ProvideValue(serviceProvider);
        }
    }
}
