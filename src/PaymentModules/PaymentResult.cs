/*
 * Carries the PaymentStatus that payment modules return.
 */
namespace Renrador.Mobile.Core.PaymentModules
{
    public class PaymentResult
    {
        public PaymentStatus Status { get; set; }
    }
}
