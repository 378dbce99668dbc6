/*
 * Navigation parameter for the payment selector: the chosen order items, the delivery type and
 * address, print and delivery totals kept as separate values, and a supplier count.
 */
using System.Collections.Generic;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class PaymentSelectorParam
        {
            public List<OrderItemModel> SelectedPhotos { get; set; }
            public DeliveryTypeViewModel DeliveryType { get; set; }
            public DeliveryAddressModel DeliveryAddress { get; set; }
            public double TotalPrintCost { get; set; }
            public double TotalDeliveryCost { get; set; }
            public int SuppliersCount { get; set; }
        }
    }
}
