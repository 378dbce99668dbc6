/*
 * A Xamarin.Forms page that MvvmCross presents modally, built from its XAML markup.
 */
using MvvmCross.Forms.Views.Attributes;
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages.Modules.Payments
{
    [MvxModalPresentation]
    public partial class OperatorPaymentPage : BackButtonBasePage
    {
        public OperatorPaymentPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
