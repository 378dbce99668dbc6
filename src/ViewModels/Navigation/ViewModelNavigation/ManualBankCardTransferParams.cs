/*
 * Navigation parameter for the manual bank card transfer screen, carrying the order and payment
 * type ids, the total cost, the current payment status and any existing payment reference.
 */
using Renrador.Mobile.Core.PaymentModules;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class ManualBankCardTransferParams
        {
            public int PaymentTypeId { get; set; }
            public int OrderId { get; set; }
            public double TotalCost { get; set; }
            public PaymentStatus Status { get; set; }
            public string PaymentReference { get; set; }
        }
    }
}
