/*
 * Code-behind for a compiled XAML page that MvvmCross shows in the detail area of a master-detail
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Renrador.Mobile.Core.ViewModels;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Views.Attributes.MvxMasterDetailPagePresentation(MvvmCross.Forms.Views.Attributes.MasterDetailPosition.Detail)]
    public partial class CategorySelectorPage : Base.BackButtonBasePage
    {
        public CategorySelectorPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
