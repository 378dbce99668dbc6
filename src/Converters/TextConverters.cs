using System;
using System.Globalization;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// A country's name in its own language.
    /// </summary>
    public class CountryNameConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as CountryViewModel)?.NameInNativeLanguage;
        }
    }

    /// <summary>
    /// The translation of the value's name, e.g. of an enum value; a name without a translation
    /// is shown as it is.
    /// </summary>
    public class TranslateConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Translate(value.ToString());
        }
    }

    /// <summary>
    /// The translation of the parameter key, with the value in its {0}.
    /// </summary>
    public class TranslateFormatConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(Translate((string)parameter), value);
        }
    }

    /// <summary>
    /// The delivery page's title: the parameter key (DeliveryMethod_Title) with the country.
    /// </summary>
    public class DeliveryMethodTitleConverter : TranslateFormatConverter
    {
    }

    /// <summary>
    /// "{uploaded} of {total} uploaded".
    /// </summary>
    public class FileUploadedCountConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is FilesUploadedCount count
                ? string.Format(Translate("FilesUpload_FilesUploadedCount"), count.UploadedFilesCount, count.TotalFilesCount)
                : null;
        }
    }

    /// <summary>
    /// A product's name.
    /// </summary>
    public class ProductNameConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ProductViewModel)?.Name;
        }
    }
}
