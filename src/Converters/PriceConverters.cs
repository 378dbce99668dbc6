using System;
using System.Globalization;
using System.Linq;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// A price in the region's currency; with a parameter, the translation of that key with the
    /// price in its {0} (e.g. "Place order ($12.00)").
    /// </summary>
    public class PriceCalcConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var price = FormatMoney(System.Convert.ToDouble(value ?? 0d));
            return parameter == null ? price : string.Format(Translate((string)parameter), price);
        }
    }

    /// <summary>
    /// An option's name, with its price (negative for a discount) when it has one.
    /// </summary>
    public class OptionNameWithPriceConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ProductOptionViewModel option))
            {
                return null;
            }

            return option.Price == 0 ? option.Name : $"{option.Name} ({FormatMoney(option.Price)})";
        }
    }

    /// <summary>
    /// A product as offered in a price list: its name and price.
    /// </summary>
    public class ProductSizeDescriptionConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ProductViewModel product
                ? string.Format(Translate("PriceSizeDescription"), product.Name, FormatMoney(product.Price))
                : null;
        }
    }

    /// <summary>
    /// One product's line of the order review: pieces x unit price (+ extras) = cost of the group.
    /// </summary>
    public class ProductDetailedDescriptionConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OrderItemsProductGroup group))
            {
                return null;
            }

            var key = group.WithOption ? "OrderReview_PriceDescriptionWithOptions" : "OrderReview_PriceDescriptionWithoutOptions";
            return string.Format(Translate(key), group.OrderItems.Sum(item => item.Count), FormatMoney(group.Product.Price), FormatMoney(group.GroupCost));
        }
    }

    /// <summary>
    /// What a payment type adds to the order (a fee, or a discount when negative) and the total
    /// to pay with it.
    /// </summary>
    public class PaymentAdditionalRateConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is PaymentTypeOrderModel model))
            {
                return null;
            }

            var rate = model.PaymentModule.CalculateAdditionalRate(model);
            var total = string.Format(Translate("PaymentType_TotalAmount"), FormatMoney(model.TotalPrintCost + model.TotalDeliveryCost + rate));
            if (rate == 0)
            {
                return total;
            }

            var key = rate > 0 ? "PaymentType_AdditionalRate" : "PaymentType_AdditionalRateDiscount";
            return string.Format(Translate(key), FormatMoney(Math.Abs(rate))) + "\n" + total;
        }
    }
}
