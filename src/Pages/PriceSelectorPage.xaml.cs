/*
 * Code-behind for a XAML page compiled at build time; its constructor only loads the page's
 * markup.
 */
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriceSelectorPage
    {
        public PriceSelectorPage()
        {
            // Builds the controls declared in the page's XAML, which are unset until this call
            // runs.
            InitializeComponent();
        }
    }
}
