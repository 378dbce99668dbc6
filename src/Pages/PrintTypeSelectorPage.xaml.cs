/*
 * Code-behind for a page whose layout lives in compiled XAML; it derives from BackButtonBasePage
 * and adds no logic.
 */
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintTypeSelectorPage : BackButtonBasePage
    {
        public PrintTypeSelectorPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
