using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Services;

namespace Renrador.Mobile.Core.Pages
{
    /// <summary>
    /// The app's main page for RootViewModel: a MasterDetailPage whose Master is MasterPage (the
    /// menu) and whose Detail is the navigation stack that starts with CategorySelectorPage; the
    /// presenter puts both in.
    /// </summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Root, WrapInNavigationPage = false)]
    public class RootPage : MvxMasterDetailPage
    {
        public RootPage()
        {
            // The menu refreshes its totals when the drawer opens.
            IsPresentedChanged += (sender, e) => Mvx.Resolve<DrawerManager>().SetPresentedChanged(IsPresented);
        }
    }
}
