using Renrador.Mobile.Core.Pages.Base;

namespace Renrador.Mobile.Core.Pages
{
    public partial class DeliveryAddressPage : BackButtonBasePage
    {
        public DeliveryAddressPage()
        {
            // Loads the XAML layout; named controls stay null until this runs.
            this.InitializeComponent();
        }
    }
}
