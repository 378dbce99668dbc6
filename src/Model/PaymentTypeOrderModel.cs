/*
 * Carries a payment module with an order's print cost, delivery cost and supplier count, all set
 * by callers.
 */
using Renrador.Mobile.Core.PaymentModules;

namespace Renrador.Mobile.Core.Model
{
    public class PaymentTypeOrderModel
    {
        public IPaymentModule PaymentModule { get; set; }
        public double TotalPrintCost { get; set; }
        public double TotalDeliveryCost { get; set; }
        public int SuppliersCount { get; set; }
    }
}
