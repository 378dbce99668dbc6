/*
 * Code-behind for a page whose XAML is compiled at build time and which adds no behaviour of its
 * own.
 */
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages.Modules.Payments 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualBankCardTransferPaymentRefPage : BackButtonBasePage
    {
        public ManualBankCardTransferPaymentRefPage()
        {
            // Builds the controls declared in the XAML, so any code using named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
