/*
 * Parameter for the selected photo screen, bundling the product, the current order item and a file
 * info object.
 */
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class SelectedPhotoViewModelParam
        {
            public ProductViewModel Product { get; set; }
            public OrderItemModel CurrentOrderItem { get; set; }
            public IFileInfo FileInfo { get; set; }
        }
    }
}
