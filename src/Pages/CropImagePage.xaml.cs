/*
 * Code-behind for a full-screen page whose content is declared entirely in its XAML markup.
 */
using FFImageLoading.Forms;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CropImagePage : FullScreenPage
    {
        public CropImagePage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
