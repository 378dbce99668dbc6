using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    public partial class DeliveryAddressPage : BackButtonBasePage
    {
        public DeliveryAddressPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
