/*
 * Code-behind for a page whose interface is defined in compiled XAML, with no logic beyond
 * building it.
 */
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages.Modules.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualBankCardTransferPage : BackButtonBasePage
    {
        public ManualBankCardTransferPage()
        {
            // Named XAML elements stay unassigned until this returns.
            InitializeComponent();
        }
    }
}
