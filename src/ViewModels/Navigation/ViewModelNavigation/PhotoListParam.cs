/*
 * Navigation parameter for the photo list screen: the product, its order items, and whether the
 * list opens in edit mode.
 */
using System.Collections.Generic;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class PhotoListParam
        {
            public ProductViewModel Product { get; set; }
            public List<OrderItemModel> OrderItems { get; set; }
            public bool IsEditMode { get; set; }
        }
    }
}
