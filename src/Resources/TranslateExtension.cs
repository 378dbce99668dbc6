/*
 * XAML markup extension that looks up Text as a resource key in the culture captured at
 * construction. It returns the key itself when no translation exists and null when Text is null.
 */
using System;
using System.Globalization;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo _cultureInfo;

        public TranslateExtension()
        {
            // Resolved once through the Mvx container, so ILocalizeService must be registered
            // before this XAML loads, and a later culture change does not affect existing
            // instances.
            _cultureInfo = Mvx.Resolve<ILocalizeService>().CurrentCultureInfo;
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return null;
            }

            string translation = AppResources.ResourceManager.GetString(Text, _cultureInfo);

            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
