using System;
using System.Globalization;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// Base of the page converters: they only convert from the view model to the view, translate
    /// with the app's culture and show money in the current region's currency, as the view models
    /// do.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} converts one way only");
        }

        protected static string Translate(string key)
        {
            return Mvx.Resolve<ILocalizeService>().Translate(key);
        }

        protected static string FormatMoney(double amount)
        {
            return amount.FormatCurrency(Mvx.Resolve<ILocalizeService>().CurrentRegionInfo.ISOCurrencySymbol);
        }
    }
}
