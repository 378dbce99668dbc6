/*
 * Code-behind for a page whose constructor only builds its XAML-declared content.
 */
using Renrador.Mobile.Core.Pages.Base;

namespace Renrador.Mobile.Core.Pages
{
    public partial class ProductInfoPage : BackButtonBasePage
    {
        public ProductInfoPage()
        {
            this.InitializeComponent();
        }
    }
}
