using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// A Picker whose border colour the page sets; the platform renderer draws the border.
    /// </summary>
    public class ColoredPicker : Picker
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ColoredPicker), Color.Default);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
