/*
 * Print type selector parameter carrying only a category id.
 */
namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class PrintTypeSelectorParam
        {
            public int CategoryId { get; set; }
        }
    }
}
