/*
 * Adds a bindable IsVisible flag to a toolbar item, true by default and bound one-way; the setter
 * ignores a value equal to the current one and raises a property-changed notification after
 * storing a new one.
 */
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
        BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true, BindingMode.OneWay);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set
            {
                if (IsVisible == value) return;
                SetValue(IsVisibleProperty, value);
                OnPropertyChanged(nameof(IsVisible));
            }
        }
    }
}
