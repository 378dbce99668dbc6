/*
 * Page deriving from BackButtonBasePage whose constructor only loads its XAML-declared layout.
 */
using Renrador.Mobile.Core.Pages.Base;

namespace Renrador.Mobile.Core.Pages
{
    public partial class PaymentMethodSelectorPage : BackButtonBasePage
    {
        public PaymentMethodSelectorPage()
        {
            InitializeComponent();
        }
    }
}
