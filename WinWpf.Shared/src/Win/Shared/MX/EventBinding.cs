/*
 * Markup extension that finds the root view's view model and returns the current value of one of
 * its properties, read by reflection when the XAML loads. Unlike a binding, the value is read only
 * once, so later changes to that property are not picked up. Each failed step throws
 * NoNullAllowedException with a message that names the step.
 */
using System.Data;
using System.Windows.Markup;
using System.Xaml;
using WinWpf.Shared.Views.Base;

namespace Win.Shared.MX
{
    public class EventBinding : MarkupExtension
    {
        private string _path;

        public EventBinding(string path)
        {
            _path = path;
        }

        public Type? DesignType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IRootObjectProvider)) is not IRootObjectProvider rootObjectProvider)
            {
                throw new NoNullAllowedException("rootObjectProvider is null");
            }
            object? context = rootObjectProvider.RootObject switch
            {
                ViewBase baseWindow => baseWindow.ViewModel!,
                UserControlViewBase userControlView => userControlView.ViewModel!,
                _ => null,
            };
            if (context == null)
            {
                throw new NoNullAllowedException("context is null");
            }
            // The name must match a public property exactly, including case; a field or method
            // with that name is not found.
            var @event = context.GetType().GetProperty(_path);
            if (@event == null)
            {
                throw new NoNullAllowedException("@event is null");
            }
            // A property that exists but holds null also throws, so the view model must set it
            // before the view's XAML is loaded.
            var result = @event.GetValue(context) ?? throw new NoNullAllowedException("result is null");
            return result;
        }
    }
}
