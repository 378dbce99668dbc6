using System;
using System.Globalization;
using System.Linq;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Converters
{
    /// <summary>
    /// What is paid for a delivery type with the order: its delivery and packing price when the
    /// customer pays delivery now; empty (the label hides) when delivery is free or paid at the
    /// delivery office; a notice when no rate fits the order's weight.
    /// </summary>
    public class DeliveryInfo1Converter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DeliveryTypeOrderModel model))
            {
                return string.Empty;
            }

            var deliveryType = model.DeliveryTypeViewModel;
            if (!IsRateAvailable(model))
            {
                return Translate("DeliveryMethod_DeliveryRateIsUnavailable");
            }

            if (deliveryType.IsFreeDelivery(model.OrderCost) || deliveryType.PaymentSide != DeliveryTypeViewModelPaymentSide.Client)
            {
                return string.Empty;
            }

            var price = deliveryType.GetDeliveryPrice(model.Weights) + deliveryType.GetPackingPrice(model.Weights);
            return string.Format(Translate("DeliveryMethod_NowToPay"), FormatMoney(price));
        }

        /// <summary>
        /// Every supplier's parcel has a priced rate.
        /// </summary>
        internal static bool IsRateAvailable(DeliveryTypeOrderModel model)
        {
            return model.Weights.All(weight => model.DeliveryTypeViewModel.IsRateAvailable(weight.Weight));
        }
    }

    /// <summary>
    /// What is paid at the delivery office: the delivery price when the recipient pays it, else
    /// nothing; or how the price will be told when no rate fits.
    /// </summary>
    public class DeliveryInfo2Converter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DeliveryTypeOrderModel model))
            {
                return string.Empty;
            }

            var deliveryType = model.DeliveryTypeViewModel;
            if (!DeliveryInfo1Converter.IsRateAvailable(model))
            {
                return Translate("DeliveryMethod_DeliveryRateIsUnavailableDescription");
            }

            if (deliveryType.IsFreeDelivery(model.OrderCost) || deliveryType.PaymentSide == DeliveryTypeViewModelPaymentSide.Client)
            {
                return Translate("DeliveryMethod_NoPayAtDeliveryOffice");
            }

            return string.Format(Translate("DeliveryMethod_PayAtDeliveryOffice"), FormatMoney(deliveryType.GetDeliveryPrice(model.Weights)));
        }
    }

    /// <summary>
    /// About how many days the order takes: the slowest supplier's production hours in whole days.
    /// </summary>
    public class DeliveryETAConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DeliveryTypeOrderModel model
                ? string.Format(Translate("DeliveryMethod_ETA"), Math.Ceiling(model.SupplierETA / 24.0))
                : string.Empty;
        }
    }
}
