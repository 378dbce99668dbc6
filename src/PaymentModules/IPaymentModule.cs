/*
 * Handles one payment method for a chosen payment type and delivery type, and makes, approves or
 * cancels payment on an order's result.
 */
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.PaymentModules
{
    public interface IPaymentModule
    {
        bool IsEnabled { get; }

        PaymentTypeViewModel PaymentType { get; set; }

        DeliveryTypeViewModel DeliveryType { get; set; }

        Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult);

        Task<PaymentResult> ApprovePaymentAsync(OrderResultViewModel orderResult);

        Task<bool> CancelOrderAsync(OrderResultViewModel orderResult);

        /// <summary>
        /// Takes the order's payment data and returns a rate as a double; CheckAvailability gives a
        /// yes or no answer for a total print cost.
        /// </summary>
        double CalculateAdditionalRate(PaymentTypeOrderModel paymentTypeOrderModel);
        bool CheckAvailability(double totalPrintCost);
    }
}
