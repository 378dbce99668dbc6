/*
 * Describes a pending payment stored in app settings: the order, payment and delivery type ids,
 * and when it expires.
 */
using System;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.PaymentModules
{
    public class PaymentState
    {
        public OrderResultViewModel OrderResult { get; set; }
        public int PaymentTypeId { get; set; }
        public int DeliveryTypeId { get; set; }
        public DateTime Expired { get; set; }
    }
}
