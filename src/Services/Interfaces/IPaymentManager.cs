/*
 * Returns the payment module for a pair of payment type and delivery type.
 */
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IPaymentManager
    {
        IPaymentModule Get(PaymentTypeViewModel paymentType, DeliveryTypeViewModel deliveryType);
    }
}
