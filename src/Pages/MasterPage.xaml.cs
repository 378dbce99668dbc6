using FFImageLoading.Forms;
using MvvmCross.Forms.Views.Attributes;
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlFilePath("Pages\\MasterPage.xaml")]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    public partial class MasterPage : BackButtonBasePage
    {
      
        public MasterPage()
        {
            // Builds the content from MasterPage.xaml; its named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
