using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;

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
    }
}
