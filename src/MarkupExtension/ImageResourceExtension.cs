/*
 * XAML markup extension that turns an image file name into a platform path: on UWP it prefixes
 * "Assets/", so "a.png" becomes "Assets/a.png"; elsewhere it returns the name unchanged.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.MarkupExtension
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                return "Assets/" + Source;
            }
            else
            {
                return Source;
            }
        }
    }
}
