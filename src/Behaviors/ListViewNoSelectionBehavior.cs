using Xamarin.Forms;

namespace Renrador.Mobile.Core.Behaviors
{
    /// <summary>
    /// Clears a ListView's selection as soon as an item is selected, so tapped rows do not stay
    /// highlighted; taps still reach ItemTapped.
    /// </summary>
    public class ListViewNoSelectionBehavior : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= OnItemSelected;
            base.OnDetachingFrom(bindable);
        }

        private static void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
