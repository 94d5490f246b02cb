/*
 * Markup extension that turns a text key into a one-way binding to its own Value property, which
 * looks the key up in the localized texts. Instances built with a key register for CultureInfo
 * messages on the weak messenger. ChangeLanguage switches the culture and then broadcasts it.
 * Every registered instance then raises PropertyChanged for Value, so bound targets read the text
 * again in the new language.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using CommunityToolkit.Mvvm.Messaging;
using Furion.Localization;
using Infrastructure.Shared.Helpers;

namespace Win.Shared.Lang
{
    [MarkupExtensionReturnType(typeof(BindingExpression))]
    public class TExtension : MarkupExtension, INotifyPropertyChanged
    {
        private readonly string? _key;

        public TExtension() => _key = null;

        public TExtension(string key)
        {
            ArgumentNullException.ThrowIfNull(key, nameof(key));
            // Only this constructor registers, so instances made without a key never refresh. The
            // weak messenger holds recipients weakly, so an extension can be collected without
            // unregistering.
            _key = key;
            // 注册消息，监听语言变动
            WeakReferenceMessenger.Default.Register<CultureInfo>(this, (r, m) =>
            {
                ((TExtension)r).OnValuePropertyChanged();
            });
        }

        // 语言变换时同步需要Push
        public static void ChangeLanguage(string langCode)
        {
            // The culture is switched before the message is sent, so Value getters that run in
            // response already read texts for the new language.
            var culture = CultureInfoHelper.ChangeCulture(langCode);
            WeakReferenceMessenger.Default.Send(culture);
        }

        /// <summary>
        /// 值改变时同步
        /// </summary>
        public void OnValuePropertyChanged()
        {
            PropertyChanged?.Invoke(this, ValueChangedEventArgs);
        }

        /// <summary>
        /// A single cached event-args instance is shared by every raise, to avoid allocating one on
        /// each change.
        /// </summary>
        private static readonly PropertyChangedEventArgs ValueChangedEventArgs = new(nameof(Value));

        public string Value
        {
            get
            {
                // Without a key the getter returns the fixed text "_key" instead of attempting a
                // lookup.
                if (string.IsNullOrEmpty(_key))
                    return "_key";
                string? r = null;
                try
                {
                    r = L.Text[_key];
                }
                catch (Exception)
                {
                }
                // Lookup exceptions are swallowed, and a null result falls back to the key itself;
                // for example, key "Save" with no entry shows "Save".
                return r ?? _key;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Because the source is this instance, the binding listens to this object's
            // PropertyChanged and refreshes when the language changes.
            var bind = new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.OneWay
            };
            return bind.ProvideValue(serviceProvider);
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
