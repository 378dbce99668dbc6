/*
 * Code-behind for a page whose XAML is compiled at build time; it derives from BackButtonBasePage.
 */
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryAddressPage : BackButtonBasePage
    {
        public DeliveryAddressPage()
        {
            // Builds the controls declared in the XAML, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
