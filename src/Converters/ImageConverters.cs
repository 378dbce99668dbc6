using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// An image address to an image source. Addresses on the shop's own site may come without
    /// host ("/src/assets/..."); they are taken relative to the web site.
    /// </summary>
    public class FromImageUrlConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var url = value as string;
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var uri = url.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                ? new Uri(url)
                : new Uri(new Uri(Mvx.Resolve<IAppSettings>().WebUrl), url);
            return ImageSource.FromUri(uri);
        }
    }

    /// <summary>
    /// A category or print type picture, which the server gives as a path on its web site.
    /// </summary>
    public class ImageLoadingSubstituteConverter : FromImageUrlConverter
    {
    }

    /// <summary>
    /// The first of a product's pictures.
    /// </summary>
    public class SelectFirstUrlConverter : FromImageUrlConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.Convert((value as IEnumerable<string>)?.FirstOrDefault(), targetType, parameter, culture);
        }
    }

    /// <summary>
    /// A picked photo, read from its file each time the image loads.
    /// </summary>
    public class FileInfoToImageSourceConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IFileInfo fileInfo
                ? new StreamImageSource { Stream = cancellationToken => fileInfo.GetImageStreamAsync() }
                : null;
        }
    }
}
