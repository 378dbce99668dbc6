/*
 * Product info parameter: print type and product ids plus an IsInfo flag.
 */
namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class ProductInfoParam
        {
            public int PrintTypeId { get; set; }
            public int ProductId { get; set; }
            public bool IsInfo { get; set; }
        }
    }
}
