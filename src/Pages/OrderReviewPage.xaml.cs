/*
 * Xamarin.Forms page deriving from BackButtonBasePage, whose only code builds the view described
 * by its XAML when the page is constructed.
 */
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.Resources;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderReviewPage : BackButtonBasePage
    {
        public OrderReviewPage()
        {
            // Creates the XAML-declared controls; named elements stay null until this call has
            // run.
            InitializeComponent();
        }
    }
}
