/*
 * Outcomes a payment attempt can report, including a deferred one.
 */
namespace Renrador.Mobile.Core.PaymentModules
{
    public enum PaymentStatus
    {
        Success,
        Cancelled,
        Deferred,
        Error,
    }
}
