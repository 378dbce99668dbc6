namespace Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation
{
    /// <summary>
    /// Category whose print types are offered.
    /// </summary>
    public class PrintTypeSelectorParam
    {
        public int CategoryId { get; set; }
    }
}
