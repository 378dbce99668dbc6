/*
 * Price selector parameter: a category id and an optional print type id, which may be null.
 */
namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class PriceSelectorParam
        {
            public int CategoryId { get; set; }
            public int? PrintTypeId { get; set; }
        }
    }
}
