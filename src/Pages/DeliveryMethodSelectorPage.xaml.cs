/*
 * Code-behind for a page whose layout is declared in XAML compiled at build time; the constructor
 * only loads that markup, and the page derives from BackButtonBasePage.
 */
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.Resources;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.MarkupExtension;
using Renrador.Mobile.Core.Model;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryMethodSelectorPage : BackButtonBasePage
    {
        public DeliveryMethodSelectorPage()
        {
            // Builds the elements declared in the XAML; any code touching named elements must run
            // after this call, or those fields are still null.
            InitializeComponent();
        }
    }
}
