using System;
using System.Globalization;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// True for false and the other way round; anything that is not true gives true.
    /// </summary>
    public class NegateBooleanConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is true);
        }
    }

    /// <summary>
    /// True when there is a value, so views show only what is set.
    /// </summary>
    public class NullToFalseConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }
    }

    /// <summary>
    /// The bool value on the platform named by the parameter (e.g. "UWP"), false on the others.
    /// </summary>
    public class BoolPlatformConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true && Device.RuntimePlatform == (string)parameter;
        }
    }

    /// <summary>
    /// A slider maximum: a scale of 1 (or less) is replaced by a value just above 1, because a
    /// Slider's maximum has to stay above its minimum of 1.
    /// </summary>
    public class OneReplaceConverter : OneWayConverter
    {
        private const double JustAboveOne = 1.001;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double scale && scale > 1 ? scale : JustAboveOne;
        }
    }
}
