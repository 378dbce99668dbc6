/*
 * Result object for the manual transfer payment reference flow, holding only the payment reference
 * string.
 */
namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class ManualBankCardTransferPaymentRefResult
        {
            public string PaymentReference { get; set; }
        }
    }
}
