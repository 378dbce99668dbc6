/*
 * Formats numbers as currency text, using a NumberFormatInfo picked by ISO currency code. The
 * static constructor builds the code-to-format map once from fixed cultures and overrides symbols
 * where needed. Codes outside the map fall back to a default format that shows the code itself as
 * the symbol.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Renrador.Mobile.Core.Helpers
{
    public static class MoneyExtensions
    {
        private static readonly Dictionary<string, NumberFormatInfo> _currencyMap;

        static MoneyExtensions()
        {
            var ukFormat = new CultureInfo("uk-ua").NumberFormat;
            ukFormat.CurrencySymbol = "грн.";

            var ruFormat = new CultureInfo("ru-ru").NumberFormat;
            ruFormat.CurrencySymbol = "руб.";

            var byFormat = new CultureInfo("be-by").NumberFormat;
            byFormat.CurrencySymbol = "руб.";

            var chinaFormat = new CultureInfo("zh-cn").NumberFormat;
            chinaFormat.CurrencySymbol = "¥";

            var gbFormat = new CultureInfo("en-gb").NumberFormat;
            gbFormat.CurrencySymbol = "£";

            var deFormat = new CultureInfo("de-de").NumberFormat;

            var usFormat = new CultureInfo("en-us").NumberFormat;
            // Pattern 1 puts a leading minus on negatives, e.g. -3 gives "-$3.00".
            usFormat.CurrencyNegativePattern = 1;
            
            _currencyMap = new Dictionary<string, NumberFormatInfo>
            {
                {"UAH", ukFormat},
                {"RUB", ruFormat},
                {"BYN", byFormat},
                {"CNY", chinaFormat},
                {"GBP", gbFormat},
                {"EUR", deFormat},
                {"USD", usFormat}
            };
        }
        
        public static string FormatCurrency(this double amount, string currencyCode)
        {
            // Upper-casing makes the lookup case-insensitive: "usd" finds the USD entry.
            currencyCode = currencyCode.ToUpper();
            // Fallback for unknown codes: for example, "PLN" with 12.5 gives "PLN12.50".
            var formatter = new NumberFormatInfo()
            {
                CurrencySymbol = currencyCode,
                CurrencyNegativePattern = 1
            };

            if (_currencyMap.ContainsKey(currencyCode))
            {
                formatter = _currencyMap[currencyCode];
            }
            
            return string.Format(formatter, "{0:C}", amount);
        }
        
        public static string FormatCurrency(this int amount, string currencyCode)
        {
            // The int is widened to double, so the same map and patterns apply.
            return FormatCurrency((double) amount, currencyCode);
        }
    }
}
