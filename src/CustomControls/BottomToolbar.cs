/*
 * A horizontal stack layout that fills the width, sits at the bottom edge with 5 units of padding,
 * and also carries an InScrollView flag that notifies only when its value changes.
 */
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    public class BottomToolbar : StackLayout
    {
        bool _inScrollView;

        public bool InScrollView
        {
            get => _inScrollView;
            set
            {
                if (_inScrollView == value) return;
                _inScrollView = value;
                OnPropertyChanged(nameof(InScrollView));
            }
        }

        public BottomToolbar()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.End;
            Padding = new Thickness(5);
            // Application.Current must exist when the toolbar is built, and the cast fails if
            // EnumBackgroundColor is missing or is not a Color.
            BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["EnumBackgroundColor"];
        }
    }
}
