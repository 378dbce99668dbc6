/*
 * Declares a page that MvvmCross presents modally, built on BackButtonBasePage.
 */
using MvvmCross.Forms.Views.Attributes;
using Renrador.Mobile.Core.Pages.Base;

namespace Renrador.Mobile.Core.Pages
{
    [MvxModalPresentation()]
    public partial class OrderCompletedPage : BackButtonBasePage
    {
        public OrderCompletedPage()
        {
            // Loads the layout defined in the page's XAML file.
            InitializeComponent();
        }
    }
}
